/*
 * A flat copy of a Signal that XmlSerializer can handle. The parameterless constructor is used
 * when reading, and the other copies each field from a Signal for writing.
 */
namespace VALRADOR.Data.IO.XmlSerialization {
    using System;

    /// <summary>A signal as written in an XML signal list.</summary>
    [System.Xml.Serialization.XmlType("Signal")]
    public class SignalElement {
        public SignalElement() {
        }

        public SignalElement(Signal signal) {
            Id = signal.Id;
            Frequency = signal.Frequency;
            Amplitude = signal.Amplitude;
            Bandwidth = signal.Bandwidth;
            Comments = signal.Comments;
            Timestamp = signal.Timestamp;
            LastTimeSeen = signal.LastTimeSeen;
            NumTimesSeen = signal.NumTimesSeen;
        }

        public Guid Id { get; set; }

        public double Frequency { get; set; }

        public double Amplitude { get; set; }

        public double Bandwidth { get; set; }

        public string Comments { get; set; }

        public DateTime Timestamp { get; set; }

        /// <summary>
        /// These are nullable, so a signal with no last-seen time or count keeps null here rather
        /// than a default value.
        /// </summary>
        public DateTime? LastTimeSeen { get; set; }

        public int? NumTimesSeen { get; set; }
    }
}
