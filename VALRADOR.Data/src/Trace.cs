/*
 * Holds one recorded trace (timing, location, sweep, device properties, metadata and segments) and
 * derives its frequency range and bandwidth from the segments on each read.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALRADOR.Data
{
	public class Trace : INotifyPropertyChanged
	{
		public Trace()
		{
			// Created here so these collections are never null; their setters are private, so
			// callers fill them rather than replace them.
			DeviceProperties = new DevicePropertiesCollection();
			TraceSegments = new TraceSegmentCollection();
			traceMetadata = new Dictionary<string, byte[]>();
		}

		public System.Guid Id { get; set; }

		/// <summary>
		/// Computed over all segments on each read; with no segments, LINQ Min and Max throw
		/// InvalidOperationException.
		/// </summary>
		public double MinFrequency => TraceSegments.Min(x => x.MinFrequency);

		public double MaxFrequency => TraceSegments.Max(x => x.MaxFrequency);

		/// <summary>
		/// Uses only the first segment's value and gives 0 when there are no segments.
		/// </summary>
		public double ResolutionBandwidth => TraceSegments.FirstOrDefault()?.ResolutionBandwidth ?? 0;

		public Location Location { get; set; }

		public Sweep Sweep { get; set; }

		public System.DateTime BeginTime { get; set; }

		public System.DateTime EndTime { get; set; }

		public DevicePropertiesCollection DeviceProperties { get; private set; }

		public TraceSegmentCollection TraceSegments { get; private set; }

		private readonly Dictionary<string, byte[]> traceMetadata;
		public Dictionary<string, byte[]> TraceMetadata => traceMetadata;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			// Does nothing when no handler is subscribed.
			PropertyChanged?.Invoke(this, args);
		}
	}
}
