using System.Collections.Generic;
using System.Linq;
using NodaTime;

namespace VALRADOR.Data.PowerDetector
{
    /// <summary>
    /// A power detector log: its samples in time order and the device's UTC offset.
    /// </summary>
    public class Log
    {
        private readonly List<Sample> samples;

        /// <param name="samples">The samples, in any order.</param>
        /// <param name="offset">The device's UTC offset at the first sample.</param>
        public Log(IEnumerable<Sample> samples, Offset offset)
        {
            SamplesArray = samples.OrderBy(x => x.UtcTimeStamp).ToArray();
            this.samples = new List<Sample>(SamplesArray);
            StartTimeWithOffset = StartTime.WithOffset(offset);
        }

        /// <summary>
        /// The samples, ascending by UtcTimeStamp.
        /// </summary>
        public Sample[] SamplesArray { get; private set; }

        /// <summary>
        /// The samples in time order; one list kept for every caller.
        /// </summary>
        public List<Sample> GetSamples()
        {
            return samples;
        }

        public Instant StartTime
        {
            get { return SamplesArray.Length == 0 ? Instant.MinValue : SamplesArray[0].UtcTimeStamp; }
        }

        public Instant EndTime
        {
            get { return SamplesArray.Length == 0 ? Instant.MinValue : SamplesArray[SamplesArray.Length - 1].UtcTimeStamp; }
        }

        /// <summary>
        /// The first sample's time at the device's offset.
        /// </summary>
        public OffsetDateTime StartTimeWithOffset { get; private set; }
    }
}
