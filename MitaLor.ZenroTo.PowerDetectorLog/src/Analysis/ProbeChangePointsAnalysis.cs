using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using NodaTime;
using System.Diagnostics;
using VALRADOR.Data.PowerDetector;

namespace MitaLor.ZenroTo.PowerDetectorLog.Analysis
{
    /// <summary>
    /// Finds sample indexes where the probe name changes and the new name stays unchanged for at
    /// least two seconds; results arrive asynchronously through ResultsChanged.
    /// </summary>
    public class ProbeChangePointsAnalysis : IProbeChangePointsAnalysis
    {
        private List<int> results;
        // Numbers the analyses started, so that only the newest one sets the results.
        private int analysisCount;
        public List<int> Results
        {
            get { return results; }
            set { results = value; ResultsChanged(this, EventArgs.Empty); }
        }

        public event EventHandler ResultsChanged = delegate { };

        public void AnalyzeData(List<Sample> data)
        {
            // Clearing first raises ResultsChanged with null, so listeners can drop stale results
            // before the new ones arrive.
            Results = null;
            AnalyzeAsync(data);
        }

        /// <summary>
        /// async void so AnalyzeData returns at once; an exception thrown here is not observed by
        /// the caller.
        /// </summary>
        private async void AnalyzeAsync(List<Sample> data)
        {
            var analysis = Interlocked.Increment(ref analysisCount);
            var analysisResults = await PerformAnalysisAsync(data);
            // An analysis that a newer one has overtaken drops its stale results.
            if (analysis == Volatile.Read(ref analysisCount))
                Results = analysisResults;
        }

        /// <summary>
        /// Runs the analysis on the thread pool.
        /// </summary>
        private async Task<List<int>> PerformAnalysisAsync(List<Sample> data)
        {
            return await Task.Run(() =>
                {
                    Stopwatch watch = new Stopwatch();
                    watch.Start();

                    List<int> result = RunProbeChangeAnalysis(data);

                    watch.Stop();

                    return result;
                });
        }

        /// <summary>
        /// Returns null rather than an empty list when no change is found, so callers must check
        /// for null.
        /// </summary>
        private static List<int> RunProbeChangeAnalysis(List<Sample> data)
        {
            // An integer list to record the indexes at which changes have occurred.
            var changeIndexes = new List<int>();

            var first = false;
            var currentValue = string.Empty;
            var index = -1;
            var time = Instant.MinValue;

            // Run the analysis
            for (int i = 0; i < data.Count; i++)
            {
                // Samples with no probe name or named "unknown" in any case are skipped, so they
                // neither start nor confirm a change.
                if (data[i].ProbeName != null && !string.IsNullOrEmpty(data[i].ProbeName) && data[i].ProbeName.ToLower() != "unknown")
                {
                        var value = data[i].ProbeName;

                        if (!first)
                        {
                            first = true;
                            currentValue = value;
                        }
                        else if (value != currentValue)
                        {
                            // The first differing sample is a candidate; it is recorded only once
                            // a later differing sample is at least two seconds after it, e.g.
                            // candidate at 10.0 s, differing sample at 12.0 s records it.
                            if (index == -1)
                            {
                                index = i;
                                time = data[i].UtcTimeStamp;
                            }
                            else
                            {
                                if (data[i].UtcTimeStamp - time >= Duration.FromSeconds(2))
                                {
                                    currentValue = value;
                                    changeIndexes.Add(index);
                                    index = -1;
                                }
                            }
                        }
                        else
                        {
                            // A return to the current name drops the candidate, so a brief change
                            // is not reported at the place of a later real one.
                            index = -1;
                        }
                }
            }

            return changeIndexes.Count == 0 ? null : changeIndexes;
        }

    }

    public class PulseStartStopIndexes
    {
        public PulseStartStopIndexes()
        {
            Start = -1;
            Stop = -1;
        }

        public int Start { get; set; }
        public int Stop { get; set; }
    }
}
