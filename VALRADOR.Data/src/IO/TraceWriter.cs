/*
 * Serializes a Trace as an indented XML document onto a stream supplied by the caller and leaves
 * that stream open. Write fixes the element order: root tag, subclass extras, device properties,
 * timestamps, location, sweep, segments, then a raw-data placeholder. Each step is a virtual hook,
 * so a subclass can replace one part without touching the rest. Segment samples are copied out of
 * unmanaged memory through a reused 16 MiB buffer and written as Base64.
 */
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Globalization;

namespace VALRADOR.Data.IO
{
	public class TraceWriter : ITraceWriter
	{
		/// <summary>
		/// The trace being written, set by the constructor and read by every Write hook.
		/// </summary>
		protected Trace Trace;
		
		public TraceWriter (Trace t)
		{
			Trace = t;
		}

		/// <summary>
		/// Subclasses override this to rename the root element that WriteTraceTag opens.
		/// </summary>
		protected virtual string ElementTag { get { return "trace"; } }

		public virtual void Write (Stream stream)
		{
			var settings = new XmlWriterSettings {
				Indent = true,
				IndentChars = "\t",
				CloseOutput = false
			};
			
			var writer = XmlWriter.Create (stream, settings);
			writer.WriteStartDocument ();
			WriteTraceTag (writer);
			WriteExtraTags (writer);
			WriteDeviceProperties (writer);
			WriteTimeStamps (writer);
			WriteLocation (writer);
			WriteSweep (writer);
			WriteTraceSegments (writer);
			WriteStreams (writer);
			// WriteEndDocument closes the root element still open from WriteTraceTag. Flush is
			// needed because the writer is never disposed, so buffered output would otherwise not
			// reach the stream.
			writer.WriteEndDocument ();
			writer.Flush ();
		}
		
		/// <summary>
		/// Empty hook that runs right after the root element opens, so an override can still add
		/// root attributes or extra children before the device element.
		/// </summary>
		protected virtual void WriteExtraTags (XmlWriter writer){

		}

		protected virtual void WriteTraceTag (XmlWriter writer){
			writer.WriteStartElement (ElementTag);			
		}
		
		protected virtual void WriteStreams (XmlWriter writer)
		{
			writer.WriteStartElement ("raw-data");
			// NOT SUPPORTED YET...
			writer.WriteEndElement ();
		}
		
		protected virtual void WriteTraceSegments (XmlWriter writer)
		{
			// Each segment gets its range, frequency, overflows and data, in that order, inside
			// its own trace-segment element.
			foreach (var segment in Trace.TraceSegments) {
				writer.WriteStartElement ("trace-segment");
				WriteSegmentRange (writer, segment);
				WriteSegmentFrequency (writer, segment);
				WriteSegmentOverflows (writer, segment);
				WriteSegmentData (writer, segment);
				writer.WriteEndElement ();
			}
		}
		
		protected virtual void WriteSegmentRange (XmlWriter writer, TraceSegment segment)
		{
			writer.WriteStartElement ("range");
			writer.WriteStartElement ("resolution");
			writer.WriteValue (segment.AmplitudeSpan.Resolution);
			writer.WriteEndElement ();
			writer.WriteStartElement ("offset");
			writer.WriteValue (segment.AmplitudeSpan.Offset);
			writer.WriteEndElement ();
			writer.WriteEndElement ();
		}
		
		protected virtual void WriteSegmentFrequency (XmlWriter writer, TraceSegment segment)
		{
			writer.WriteStartElement ("frequency");
			writer.WriteStartElement ("resolution");
			writer.WriteValue (segment.FrequencySpan.Resolution);
			writer.WriteEndElement ();
			writer.WriteStartElement ("offset");
			writer.WriteValue (segment.FrequencySpan.Offset);
			writer.WriteEndElement ();
			writer.WriteEndElement ();			
		}
		
		protected virtual void WriteSegmentOverflows (XmlWriter writer, TraceSegment segment)
		{
		    writer.WriteStartElement ("overflows");
			// An empty Overflows list still produces an empty overflows element.
			foreach (var overflow in segment.Overflows) {
				writer.WriteStartElement ("overflow");
					writer.WriteStartElement ("start");
					writer.WriteValue (overflow.Start);
					writer.WriteEndElement ();
					writer.WriteStartElement ("stop");
					writer.WriteValue (overflow.Stop);
					writer.WriteEndElement ();
				writer.WriteEndElement ();
			}
			writer.WriteEndElement ();
		}
		
		protected virtual void WriteSegmentData (XmlWriter writer, TraceSegment segment)
		{
			writer.WriteStartElement ("data");
			
			// Only byte samples are written. For any other element type the data element is closed
			// at once, with no attributes and no content.
			if (segment.Type == typeof(byte)) {
				writer.WriteAttributeString ("type", "byte");
			} else {
				writer.WriteEndElement ();
				return;
			}
			
			writer.WriteAttributeString ("length", segment.Length.ToString (CultureInfo.InvariantCulture));
			
			// Length counts elements, so it is scaled by the element size. For byte the size is 1,
			// so 40 MiB of samples gives byteLength 41943040.
			var byteLength = segment.Length * Marshal.SizeOf (segment.Type);
			
			// This is slow, but easy...
			var chunk = new byte[16 * 1024 * 1024];
			
			// Line breaks around the Base64 text keep it on lines of its own, apart from the tags.
			writer.WriteWhitespace ("\r\n");
			// Copies whole chunks only. For 40 MiB, byteLength / chunk.Length is 2, so two 16 MiB
			// chunks are written here and the last 8 MiB are left for the remainder step.
			for (var i = 0; i < byteLength / chunk.Length; i++) {
				var start = new System.IntPtr (segment.Data.ToInt64() + (long)i * chunk.Length);
				Marshal.Copy (start, chunk, 0, chunk.Length);
				writer.WriteBase64 (chunk, 0, chunk.Length);
			}
			var remainder = byteLength % chunk.Length;
			if (remainder != 0) {
				// The remainder starts at byteLength - remainder, just past the last whole chunk.
				// The buffer is reused and only its first remainder bytes are copied and encoded.
				var start = new System.IntPtr (segment.Data.ToInt64() + byteLength - remainder);
				Marshal.Copy (start, chunk, 0, remainder);
				writer.WriteBase64 (chunk, 0, remainder);
			}
			writer.WriteWhitespace ("\r\n");
			
			writer.WriteEndElement ();
		}
		
		protected virtual void WriteSweep (XmlWriter writer)
		{
			// A null sweep writes no element. A null name still writes the element with only its
			// id attribute.
			if (Trace.Sweep != null) {
				writer.WriteStartElement ("sweep");
				writer.WriteAttributeString ("id", Trace.Sweep.Id.ToString());
				if (Trace.Sweep.Name != null) {
					writer.WriteValue (Trace.Sweep.Name);
				}
			    writer.WriteEndElement ();
			}
		}
		
		protected virtual void WriteLocation (XmlWriter writer)
		{
			// Same rule as the sweep: no location means no element, and a missing name leaves only
			// the id attribute.
			if (Trace.Location != null) {
				writer.WriteStartElement ("location");
				writer.WriteAttributeString ("id", Trace.Location.Id.ToString());
					if (Trace.Location.Name != null) {
						writer.WriteValue (Trace.Location.Name);
					}
				writer.WriteEndElement ();
			}
		}
			
		protected virtual void WriteTimeStamps (XmlWriter writer)
		{
			writer.WriteStartElement ("begin-time");
			writer.WriteValue (Trace.BeginTime);
			writer.WriteEndElement ();
			writer.WriteStartElement ("end-time");
			writer.WriteValue (Trace.EndTime);
			writer.WriteEndElement ();
		}

		protected virtual void WriteDeviceProperties (XmlWriter writer)
		{
			writer.WriteStartElement ("device");
			// Each property's Name becomes an element name, so it must be a valid XML name or the
			// writer throws.
			foreach (var pair in Trace.DeviceProperties) {
				writer.WriteStartElement (pair.Name);
				writer.WriteValue (pair.Value);
				writer.WriteEndElement ();
			}
			writer.WriteEndElement ();
		}
	}
}
