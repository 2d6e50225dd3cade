using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace VALRADOR.Data.IO
{
	/// <summary>
	/// Reads a trace in the XML form TraceWriter writes. The sweep element is not read back: a sweep
	/// belongs to its site, which the trace file does not hold.
	/// </summary>
	public abstract class TraceReaderBase<T> : ITraceReader where T : Trace, new()
	{
		private readonly XmlReader reader;

		protected TraceReaderBase (XmlReader reader)
		{
			this.reader = reader;
		}

		public Trace ReadTrace ()
		{
			var trace = new T ();
			reader.MoveToContent ();
			reader.ReadStartElement ();
			while (reader.MoveToContent () == XmlNodeType.Element) {
				switch (reader.LocalName) {
				case "device":
					ReadChildren (() => {
						string name = reader.LocalName;
						trace.DeviceProperties.Add (new DeviceProperty (name, reader.ReadElementContentAsString ()));
					});
					break;
				case "begin-time":
					trace.BeginTime = reader.ReadElementContentAsDateTime ();
					break;
				case "end-time":
					trace.EndTime = reader.ReadElementContentAsDateTime ();
					break;
				case "location":
					var id = new Guid (reader.GetAttribute ("id"));
					trace.Location = new Location (reader.ReadElementContentAsString (), id, false);
					break;
				case "trace-segment":
					trace.TraceSegments.Add (ReadSegment ());
					break;
				default:
					reader.Skip ();
					break;
				}
			}
			return trace;
		}

		private TraceSegment ReadSegment ()
		{
			var segment = new TraceSegment ();
			ReadChildren (() => {
				switch (reader.LocalName) {
				case "range":
					ReadSpan (segment.AmplitudeSpan);
					break;
				case "frequency":
					ReadSpan (segment.FrequencySpan);
					break;
				case "overflows":
					ReadChildren (() => {
						var overflow = new TraceOverflow ();
						ReadChildren (() => {
							if (reader.LocalName == "start")
								overflow.Start = reader.ReadElementContentAsInt ();
							else
								overflow.Stop = reader.ReadElementContentAsInt ();
						});
						segment.Overflows.Add (overflow);
					});
					break;
				case "data":
					ReadData (segment);
					break;
				default:
					reader.Skip ();
					break;
				}
			});
			return segment;
		}

		private void ReadSpan (TraceSpan span)
		{
			ReadChildren (() => {
				if (reader.LocalName == "resolution")
					span.Resolution = reader.ReadElementContentAsDouble ();
				else
					span.Offset = reader.ReadElementContentAsDouble ();
			});
		}

		private void ReadData (TraceSegment segment)
		{
			// Only byte samples are written with their bytes; other types leave an empty element.
			if (reader.GetAttribute ("type") != "byte") {
				reader.Skip ();
				return;
			}
			int length = int.Parse (reader.GetAttribute ("length"), CultureInfo.InvariantCulture);
			// The element's text is the bytes in base64; reading it leaves the reader after </data>.
			byte[] bytes = Convert.FromBase64String (reader.ReadElementContentAsString ());
			if (bytes.Length != length)
				throw new IOException ("Trace data does not have its length");
			segment.SetData (bytes);
		}

		/// <summary>Calls read for each child element of the current element, then leaves it.</summary>
		private void ReadChildren (Action read)
		{
			if (reader.IsEmptyElement) {
				reader.Read ();
				return;
			}
			reader.ReadStartElement ();
			while (reader.MoveToContent () == XmlNodeType.Element) {
				read ();
			}
			reader.ReadEndElement ();
		}
	}
}
