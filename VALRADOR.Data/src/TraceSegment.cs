using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VALRADOR.Data
{
	/// <summary>
	/// One run of samples of a trace. Sample i lies at FrequencySpan.Offset + i * FrequencySpan.Resolution;
	/// a sample value b stands for AmplitudeSpan.Offset + b * AmplitudeSpan.Resolution. The samples are
	/// kept in unmanaged memory owned by the segment.
	/// </summary>
	public class TraceSegment
	{
		public TraceSegment ()
		{
			AmplitudeSpan = new TraceSpan ();
			FrequencySpan = new TraceSpan ();
			Overflows = new List<TraceOverflow> ();
			Type = typeof(byte);
		}

		~TraceSegment ()
		{
			if (Data != IntPtr.Zero) {
				Marshal.FreeHGlobal (Data);
			}
		}

		public double MinFrequency {
			get { return FrequencySpan.Offset; }
		}

		public double MaxFrequency {
			get { return FrequencySpan.Offset + FrequencySpan.Resolution * Math.Max (Length - 1, 0); }
		}

		public double ResolutionBandwidth { get; set; }

		public TraceSpan AmplitudeSpan { get; private set; }

		public TraceSpan FrequencySpan { get; private set; }

		/// <summary>Sample ranges where the input overflowed.</summary>
		public List<TraceOverflow> Overflows { get; private set; }

		/// <summary>Type of one sample.</summary>
		public Type Type { get; private set; }

		/// <summary>Number of samples.</summary>
		public int Length { get; private set; }

		/// <summary>The samples, in unmanaged memory.</summary>
		public IntPtr Data { get; private set; }

		/// <summary>Replaces the samples with a copy of these bytes.</summary>
		public void SetData (byte[] samples)
		{
			IntPtr data = Marshal.AllocHGlobal (Math.Max (samples.Length, 1));
			Marshal.Copy (samples, 0, data, samples.Length);
			if (Data != IntPtr.Zero) {
				Marshal.FreeHGlobal (Data);
			}
			Data = data;
			Type = typeof(byte);
			Length = samples.Length;
		}
	}

	/// <summary>
	/// A linear scale: value = Offset + index * Resolution.
	/// </summary>
	public class TraceSpan
	{
		public double Resolution { get; set; }

		public double Offset { get; set; }
	}

	/// <summary>
	/// A run of samples, Start to Stop, where the input overflowed.
	/// </summary>
	public class TraceOverflow
	{
		public int Start { get; set; }

		public int Stop { get; set; }
	}
}
