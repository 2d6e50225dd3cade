/*
 * Contract for a peak interval analysis of samples against a threshold in dBm, over a whole list
 * or a range.
 */
using System;
using VALRADOR.Data.PowerDetector;
using System.Collections.Generic;

namespace MitaLor.ZenroTo.PowerDetectorLog.Analysis
{
    public interface IPeakIntervalAnalysis
    {
        PeakIntervalResults Results { get; set; }
        event EventHandler ResultsChanged;

        float PulseDebouncePercent { get; set; }

        void AnalyzeData(List<Sample> data, float thresholdDbm);
        /// <summary>
        /// The range is given as a start index and a count, like the range overload in the peak
        /// detection contract.
        /// </summary>
        void AnalyzeDataWithinRange(List<Sample> data, int startIndex, int count, float thresholdDbm);
    }
}
