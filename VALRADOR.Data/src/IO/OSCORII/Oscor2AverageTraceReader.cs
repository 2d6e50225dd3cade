using System;
using System.IO;
using System.Runtime.InteropServices;

namespace VALRADOR.Data.IO.OSCORII
{
	/// <summary>
	/// Reads an OSCOR II average trace file (.avg): a TraceHeader at the start of the file, then
	/// traceLength one-byte samples at traceDataOffset, from startFrequency to stopFrequency (Hz).
	/// The timestamps are Windows file times (UTC).
	/// </summary>
	public class Oscor2AverageTraceReader : ITraceReader
	{
		private readonly string file;

		public Oscor2AverageTraceReader (string file)
		{
			this.file = file;
		}

		public unsafe Trace ReadTrace ()
		{
			using (var stream = new FileStream (file, FileMode.Open, FileAccess.Read)) {
				// The buffer is the marshalled size, which pads the struct past its declared length.
				var headerBytes = new byte[Marshal.SizeOf (typeof(TraceHeader))];
				if (stream.Read (headerBytes, 0, TraceHeader.Length) != TraceHeader.Length)
					throw new IOException ("File is too short for a trace header");
				TraceHeader header;
				fixed (byte* p = headerBytes) {
					header = *(TraceHeader*)p;
				}
				if (header.traceType != TraceType.AverageTrace)
					throw new IOException ("Not an average trace");
				if (header.traceLength > DirspTypes.MaxTraceData)
					throw new IOException ("Trace length out of range");

				var samples = new byte[header.traceLength];
				stream.Position = header.traceDataOffset;
				if (stream.Read (samples, 0, samples.Length) != samples.Length)
					throw new IOException ("Trace data is shorter than its length");

				var segment = new TraceSegment { ResolutionBandwidth = header.frequencyResolution };
				segment.FrequencySpan.Offset = header.startFrequency;
				segment.FrequencySpan.Resolution = samples.Length > 1 ? (header.stopFrequency - (double)header.startFrequency) / (samples.Length - 1) : 0;
				segment.AmplitudeSpan.Resolution = header.scalingFactor == 0 ? 1 : 1.0 / header.scalingFactor;
				segment.SetData (samples);

				var trace = new AverageTrace {
					Averaged = (int)header.tracesUsed,
					BeginTime = DateTime.FromFileTimeUtc ((long)header.timestampFirstBlockStarted),
					EndTime = DateTime.FromFileTimeUtc ((long)header.timestampLastBlockCompleted)
				};
				trace.TraceSegments.Add (segment);
				return trace;
			}
		}
	}
}
