using System.Collections.Generic;

namespace VALRADOR.Data
{
	/// <summary>
	/// Change-tracking collection of signals.
	/// </summary>
	public class SignalCollection : TrackableCollection<Signal>
	{
		public SignalCollection ()
		{
		}

		public SignalCollection (IEnumerable<Signal> signals)
			: base (signals)
		{
		}
	}
}
