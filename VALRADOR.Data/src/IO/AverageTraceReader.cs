/*
 * Specializes TraceReaderBase for AverageTrace over an XmlReader and adds no behaviour of its own.
 */
using System.Xml;

namespace VALRADOR.Data.IO
{
	public class AverageTraceReader : TraceReaderBase<AverageTrace>
	{
		public AverageTraceReader (XmlReader reader)
			: base (reader)
		{
		}
	}
}
