using System.Collections.ObjectModel;

namespace VALRADOR.Data
{
	/// <summary>
	/// The segments of a trace, in frequency order.
	/// </summary>
	public class TraceSegmentCollection : Collection<TraceSegment>
	{
	}
}
