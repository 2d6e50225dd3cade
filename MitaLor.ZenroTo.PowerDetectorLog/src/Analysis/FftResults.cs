/*
 * Holds one spectrum, with its decibel bins, their matching frequencies, the sampled time span and
 * an error code.
 */
using NodaTime;

namespace MitaLor.ZenroTo.PowerDetectorLog.Analysis
{
    public class FftResults
    {
        public FftResultsError Error { get; set; }
        public double[] FftBins { get; set; }
        public double[] FrequencyScale { get; set; }
        /// <summary>
        /// Reads FftBins, so it throws when an error result has left the bins null.
        /// </summary>
        public int Length { get { return FftBins.Length; } }
        public Instant StartSampleInstant { get; set; }
        public Instant EndSampleInstant { get; set; }
    }
}
