/*
 * Prism event whose payload holds FFT data and frequency-scale arrays, a log file name, an
 * entire-log flag, and start and end times.
 */
using Microsoft.Practices.Prism.Events;
using System;
namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    public class ShowFftDataEvent : CompositePresentationEvent<ShowFftDataEventArgs>
    {

    }

    public class ShowFftDataEventArgs 
    {
        public string OriginalLogFilename { get; set; }
        public double[] FftData { get; set; }
        public double[] FftFrequencyScale { get; set; }
        public bool IsEntireLog { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
    }
}
