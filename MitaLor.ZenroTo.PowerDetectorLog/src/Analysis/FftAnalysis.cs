/*
 * Computes a power spectrum of sample voltages on a background task by applying a Hann window and
 * a forward FFT, then expressing the bins in decibels relative to the lowest bin. AnalyzeData
 * clears Results, starts the work without waiting, and returns an event that the analysis sets
 * once it has stored its results. Each start takes a number, and an analysis overtaken by a later
 * one stores nothing and never sets its event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;
using VALRADOR.Data.PowerDetector;

namespace MitaLor.ZenroTo.PowerDetectorLog.Analysis
{
    public class FftAnalysis : IFftAnalysis
    {
        /// <summary>
        /// Guarded by resultsLock, and null while cleared or while an analysis is pending.
        /// </summary>
        FftResults results;
        readonly object resultsLock = new object();
        // Numbers the analyses started, so that only the newest one sets the results and signals.
        int analysisCount;

        public FftResults Results
        {
            get
            {
                lock (resultsLock)
                {
                    return results;
                }
            }
            private set
            {
                lock (resultsLock)
                {
                    results = value;
                }
                // Raised after the lock is released, on whichever thread made the assignment, for
                // clearing as well as for new results.
                ResultsChanged(this, EventArgs.Empty);
            }
        }

        public void ClearResults()
        {
            Results = null;
        }

        /// <summary>
        /// Starts with an empty handler so raising it never meets a null delegate.
        /// </summary>
        public event EventHandler ResultsChanged = (sender, args) => { };

        public AutoResetEvent AnalyzeData(List<Sample> data)
        {
            var doneEvent = new AutoResetEvent(false);
            Results = null;

            // Not awaited: the async void method runs until its first await and then returns, so
            // this call does not block.
            AnalyzeAsync(data, doneEvent);

            return doneEvent;
        }

        async void AnalyzeAsync(List<Sample> data, AutoResetEvent doneEvent)
        {
            var analysis = Interlocked.Increment(ref analysisCount);
            var analysisResults = await PerformAnalysisAsync(data);
            // An analysis that a newer one has overtaken drops its stale results.
            if (analysis != Volatile.Read(ref analysisCount))
                return;
            Results = analysisResults;

            // Any exception from Set is swallowed, such as the one thrown when the caller has
            // already disposed the event.
            try
            {
                doneEvent.Set();
            }
            catch (Exception)
            {
            }
        }

        async Task<FftResults> PerformAnalysisAsync(List<Sample> data)
        {
            return await Task.Run(() =>
                {
                    var sw = new Stopwatch();
                    sw.Start();
                    var result = RunFftCalculations(data);
                    sw.Stop();
                    GC.Collect();
                    return result;
                });
        }

        /// <summary>
        /// Makes at most two attempts: only an OutOfMemoryException leads to a retry after a
        /// collection, any other exception returns OtherError at once, and two memory failures
        /// return OutOfMemoryError. An empty list ends in an exception, and so in OtherError.
        /// </summary>
        static FftResults RunFftCalculations(List<Sample> data)
        {
            var result = new FftResults {Error = FftResultsError.OtherError};
            var numTries = 2;
            while (numTries-- > 0)
            {
                try
                {
                    var hann = Window.Hann(data.Count);
                    var samples = new Complex[data.Count];
                    for (var i = 0; i < samples.Length; i++)
                        samples[i] = new Complex(hann[i]*data[i].Voltage, 0.0);

                    Fourier.Forward(samples);

                    // The DC bin and the upper half are dropped; for 1024 samples this keeps bins
                    // 1 to 510. A zero magnitude gives negative infinity here, which propagates
                    // through the minimum subtraction.
                    var binsRaw = samples.Skip(1).Take(samples.Length/2 - 2).Select(x => Math.Log10(x.MagnitudeSquared())*10.0).ToArray();

                    // The rate is the sample count over the span from the first to the last stamp:
                    // 1024 samples spanning 2 s give 512 per second, while equal stamps give a
                    // zero span and an infinite rate.
                    var numTicks = data[data.Count - 1].UtcTimeStamp.ToUnixTimeTicks() - data[0].UtcTimeStamp.ToUnixTimeTicks();
                    var timeScale = numTicks/(double) TimeSpan.TicksPerMillisecond/1000.0;
                    var samplesPerSecond = data.Count/timeScale;

                    // Trimmed below with the same Skip and Take as the bins, so FrequencyScale[i]
                    // is the frequency of FftBins[i].
                    var frequencyScaleRaw = Fourier.FrequencyScale(data.Count, samplesPerSecond);

                    var min = binsRaw.Min();
                    // Shifts all bins so the lowest becomes 0 dB and the rest read as decibels
                    // above it.
                    var bins = binsRaw.Select(x => x - min).ToArray();
                    result = new FftResults
                        {
                            Error = FftResultsError.OkNoError,
                            FftBins = bins,
                            FrequencyScale = frequencyScaleRaw.Skip(1).Take(frequencyScaleRaw.Length/2 - 2).ToArray(),
                            StartSampleInstant = data[0].UtcTimeStamp,
                            EndSampleInstant = data[data.Count - 1].UtcTimeStamp,
                        };
                    return result;
                }
                catch (OutOfMemoryException outOfMemEx)
                {
                    result.Error = FftResultsError.OutOfMemoryError;
                    Console.WriteLine(outOfMemEx);
                    GC.Collect();
                }
                catch (Exception ex)
                {
                    result.Error = FftResultsError.OtherError;
                    Console.WriteLine(ex);
                    return result;
                }
            }
            return result;
        }
    }
}
