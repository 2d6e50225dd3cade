/*
 * Maps the .avg extension to Oscor2AverageTraceReader. GetWriter returns null, so callers must
 * handle having no writer for this format.
 */
using VALRADOR.Data.IO.OSCORII;

namespace VALRADOR.Data.IO
{
	public class AvgExtension : ITraceFileExtension
	{
		public string Extension { get { return ".avg"; } }
		
		public ITraceReader GetReader (string file)
		{
			return new Oscor2AverageTraceReader (file);
		}
		
		public ITraceWriter GetWriter (Trace trace)
		{
			return null;
		}
	}
}
