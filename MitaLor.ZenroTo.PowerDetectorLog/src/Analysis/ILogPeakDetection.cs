/*
 * Contract for a peak detection over power detector samples, over a whole list or a start index
 * and count, with integer results and a change event.
 */
using VALRADOR.Data.PowerDetector;
using System;
using System.Collections.Generic;

namespace MitaLor.ZenroTo.PowerDetectorLog.Analysis
{
    public interface ILogPeakDetection
    {
        float MinimumSeparation { get; set; }
        float MarginAboveAvgDb { get; set; }

        List<int> Results { get; set; }

        event EventHandler ResultsChanged;

        void AnalyzeData(List<Sample> data);
        void AnalyzeDataWithinRange(List<Sample> data, int startIndex, int count);
    }
}
