/*
 * Contract for a change-point analysis over sample data that yields integers and a change event
 * and has no range overload.
 */
using System;
using VALRADOR.Data.PowerDetector;
using System.Collections.Generic;

namespace MitaLor.ZenroTo.PowerDetectorLog.Analysis
{
    public interface IProbeChangePointsAnalysis
    {
        List<int> Results { get; set; }
        event EventHandler ResultsChanged;

        void AnalyzeData(List<Sample> data);
    }
}
