using NodaTime;

namespace VALRADOR.Data.PowerDetector
{
    /// <summary>
    /// One reading of the power detector.
    /// </summary>
    public class Sample
    {
        public Instant UtcTimeStamp { get; set; }

        public float EstimatedPowerDBm { get; set; }

        /// <summary>
        /// Frequency the detector measured at; 0 when it gave none.
        /// </summary>
        public double DetectorFreqHz { get; set; }

        public double Voltage { get; set; }

        /// <summary>
        /// Name of the probe attached; may be empty.
        /// </summary>
        public string ProbeName { get; set; }
    }
}
