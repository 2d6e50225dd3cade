/*
 * Keeps TraceWriter's XML output for average traces unchanged, since it overrides nothing.
 */
namespace VALRADOR.Data.IO
{
	public class AverageTraceWriter : TraceWriter
	{
		public AverageTraceWriter (Trace t)
			: base (t)
		{

		}
	}
}
