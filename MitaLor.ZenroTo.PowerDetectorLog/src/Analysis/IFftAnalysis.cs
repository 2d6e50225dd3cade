/*
 * Contract for an FFT analysis of power detector samples, with an enum for the result status and
 * results read from a property and announced by an event.
 */
using VALRADOR.Data.PowerDetector;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MitaLor.ZenroTo.PowerDetectorLog.Analysis
{
    public enum FftResultsError
    {
        OkNoError,
        OutOfMemoryError,
        OtherError
    }

    public interface IFftAnalysis
    {
        FftResults Results { get; }
        void ClearResults();

        event EventHandler ResultsChanged;

        /// <summary>
        /// Returns a wait handle instead of results, which callers read from Results.
        /// </summary>
        AutoResetEvent AnalyzeData(List<Sample> data);
    }
}
