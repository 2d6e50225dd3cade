using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALRADOR.Data.PowerDetector;
using NodaTime;

namespace MitaLor.ZenroTo.PowerDetectorLog.Analysis
{
  /// <summary>
  /// Encapsulates the results of a peak interval analysis of a PowerSensor log.
  /// </summary>
  public class PeakIntervalAnalysis : IPeakIntervalAnalysis
  {
    /// <summary>
    /// Null until an analysis finishes, and also when no sample in the range exceeded the
    /// threshold.
    /// </summary>
    private PeakIntervalResults results;

    /// <summary>
    /// Numbers the analyses started, so that only the newest one sets the <see cref="Results"/>.
    /// </summary>
    private int analysisCount;

    public PeakIntervalResults Results 
    {
        get 
        { 
            return results; 
        }
        set 
        { 
            results = value;

            // Raised on every assignment, including the null set when an analysis starts.
            ResultsChanged(this, EventArgs.Empty);
        } 
    }

    /// <summary>
    /// Gets or sets the amount of debounce to apply to a pulse as a percent of the collection size.
    /// </summary>
    public float PulseDebouncePercent { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="PeakIntervalAnalysis"/> class.
    /// </summary>
    public PeakIntervalAnalysis()
    {
        results = null;

        // 0.2% of the analyzed count. For example, 10000 samples give a 20-sample debounce.
        this.PulseDebouncePercent = 0.002f;
    }

    #region INotifyResultsChanged events
    /// <summary>
    /// Raised when the <see cref="Results"/> have changed.
    /// </summary>
    public event EventHandler ResultsChanged = delegate { };
    #endregion

    #region Public methods

    /// <summary>
    /// Analyzes the specified sample data.
    /// </summary>
    /// <param name="data">The collection of samples to analyze.</param>
    /// <param name="thresholdDbm">The threshold above which a pulse is determined to occur.</param>
    public void AnalyzeData(List<Sample> data, float thresholdDbm)
    {
      Results = null;
      AnalyzeAsync(data, 0, data.Count, thresholdDbm);
    }

    /// <summary>
    /// Analyzes the specified sample data.
    /// </summary>
    /// <param name="data">The collection of samples to analyze.</param>
    /// <param name="startIndex">The start index or first sample to include in the analysis.</param>
    /// <param name="count">The count or number of samples to include in the analysis.</param>
    /// <param name="thresholdDbm">The threshold above which a pulse is determined to occur.</param>
    /// <remarks>
    /// If the <paramref name="startIndex"/> and/or the <paramref name="count"/> specify intervals outside the specified <paramref name="data"/>, they will be truncated to the bounds of the specified <paramref name="data"/>.
    /// </remarks>
    public void AnalyzeDataWithinRange(List<Sample> data, int startIndex, int count, float thresholdDbm)
    {
      // Results are cleared before the range is clamped, so listeners are notified even if the
      // range is empty.
      Results = null;

      startIndex = Math.Max(0, startIndex);
      // The count is capped to the samples remaining after startIndex. For example, 100 samples
      // with start 90 and count 50 give 10.
      count      = Math.Min(count, data.Count - startIndex);

      // The analysis runs in the background, so this returns before any results exist.
      AnalyzeAsync(data, startIndex, count, thresholdDbm);
    }

    /// <summary>
    /// Analyzes the specified sample data.
    /// </summary>
    /// <param name="data">The collection of samples to analyze.</param>
    /// <param name="startIndex">The start index or first sample to include in the analysis.</param>
    /// <param name="count">The count or number of samples to include in the analysis.</param>
    /// <param name="thresholdDbm">The threshold above which a pulse is determined to occur.</param>
    private async void AnalyzeAsync(List<Sample> data, int startIndex, int count, float thresholdDbm)
    {            
      var analysis = Interlocked.Increment(ref analysisCount);
      var analysisResults = await PerformAnalysisAsync(data, startIndex, count, thresholdDbm);

      // An analysis that a newer one has overtaken drops its stale results.
      if (analysis == Volatile.Read(ref analysisCount))
        Results = analysisResults;
    }

    /// <summary>
    /// Analyzes the specified sample data, asynchronously.
    /// </summary>
    /// <param name="data">The collection of samples to analyze.</param>
    /// <param name="startIndex">The start index or first sample to include in the analysis.</param>
    /// <param name="count">The count or number of samples to include in the analysis.</param>
    /// <param name="thresholdDbm">The threshold above which a pulse is determined to occur.</param>
    /// <returns>Periodic interval results.</returns>
    private async Task<PeakIntervalResults> PerformAnalysisAsync(List<Sample> data, int startIndex, int count, float thresholdDbm)
    {
      var func = new Func<PeakIntervalResults>(() =>
      {
        var sw = new Stopwatch();

        sw.Start();

        var peakIntervalResults = RunPeakIntervalAnalysis(data, startIndex, count, PulseDebouncePercent, thresholdDbm);

        sw.Stop();

        return peakIntervalResults;
      });

      // The scan runs on a thread-pool thread so the calling thread is not blocked.
      var peakIntervalResults = await Task.Run(func);

      return peakIntervalResults;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Runs the peak interval analysis for a sequence of <see cref="Sample"/>'s stored in the specified list and
    /// returns the periodic interval discovered.
    /// </summary>
    /// <param name="data">A collection of <see cref="Sample"/>'s to search.</param>
    /// <param name="startIndex">The start index or first sample to include in the analysis.</param>
    /// <param name="count">The count or number of samples to include in the analysis.</param>
    /// <param name="separation">The amount of debounce to apply to a pulse as a fraction of the sample count.</param>
    /// <param name="thresholdDbm">The threshold power in dBm above which a pulse is detected.</param>
    /// <returns>The peak interval results, or null if no pulse was found.</returns>
    private static PeakIntervalResults RunPeakIntervalAnalysis(List<Sample> data, int startIndex, int count, float separation, float thresholdDbm)
    {
      // Stays null when no pulse is found, which callers see as "no result" rather than as an
      // empty result.
      PeakIntervalResults peakIntervalResults = null;

      // Create a list to store the pulse indexes.
      var pulseIntervals = new List<PulseStartStopIndexes>();

      // Create a variable to track when a pulse stops.
      var stopIndex = -1;

      // Calculate the amount of debounce to apply to the pulse.
      var debounce = (int)Math.Max(1, (count * separation));

      // Initialize the pulse interval.
      PulseStartStopIndexes pulseInterval = null;

      // Iterate through each data.
      for (int i = startIndex; i < (startIndex + count); ++i)
      {
        // The comparison is strict, so a sample exactly at the threshold counts as below it.
        if (data[i].EstimatedPowerDBm > thresholdDbm)
        {
          // Reset the stop index since we are still part of the pulse.
          stopIndex = -1;

          // Check to make sure the interval is initialized. This is the beginning of a
          // new pulse.
          if (pulseInterval == null)
          {
            // Create the new interval.
            pulseInterval = new PulseStartStopIndexes() {Start = i};
          }
        }
        else if (pulseInterval != null) // We've hit the bottom of the pulse.
        {
          // Check to see if we have already hit the bottom.
          if (stopIndex == -1)
          {
            // This is the beginning of the stop count, track the stop index so we can debounce
            // the stop of the pulse.
            stopIndex = i;
          }
          else if ((i - stopIndex) >= debounce)
          {
            // We've finished debouncing this pulse so save it off.
            pulseInterval.Stop = stopIndex;
            // A pulse ends only after debounce samples in a row at or below the threshold. Its
            // Stop is the first low sample, not the one where the debounce completed. A rise
            // inside the debounce window merges with the same pulse.
            pulseIntervals.Add(pulseInterval);

            stopIndex = -1;
            // Clearing the interval lets the next sample above the threshold start a new pulse.
            pulseInterval = null;
          }
        }
      }

      // If the pulse interval is not null then stop did not receive a value so the stop
      // value is the last index of the array.
      if (pulseInterval != null && pulseInterval.Stop == -1)
      {
        // A pulse still open when the range ends, even one partway through its debounce, is closed
        // at the last index of the range.
        pulseInterval.Stop = (startIndex + count) - 1;
        pulseIntervals.Add(pulseInterval);
      }

      if (pulseIntervals.Count > 0)
      {
        // We've got some pulse intervals so lets do some computations.
        var timeDifferences = new List<double>();
        // With a single pulse there are no intervals. The mean is NaN and timeDifferences becomes
        // null, so the standard deviation is NaN as well.
        double meanIntervalInSecs       = CalculateIntervalMean(data, pulseIntervals, out timeDifferences);
        double stdDeviationIntervalInSecs = CalculateIntervalStdDev(meanIntervalInSecs, timeDifferences);
        // The duration is measured from the start sample to the first sample below the threshold.
        // A pulse closed at the end of the range is measured to the last sample.
        double meanPulseDurationInSecs  = CalculateMeanPulseDuration(data, pulseIntervals);

        peakIntervalResults = new PeakIntervalResults()
        {
          PulseStartIndexes        = pulseIntervals,
          MeanIntervalInSecs       = meanIntervalInSecs,
          StdDeviationIntervalInSecs = stdDeviationIntervalInSecs,
          MeanPulseDurationInSecs  = meanPulseDurationInSecs,
        };
      }
      
      return peakIntervalResults;
    }

    /// <summary>
    /// Calculates the mean pulse width for the specified list of start/stop pulses.
    /// </summary>
    /// <param name="data">The collection of samples the pulses refer to.</param>
    /// <param name="pulses">The list of pulse start/stop indexes.</param>
    /// <returns>The mean pulse duration in seconds.</returns>
    private static double CalculateMeanPulseDuration(List<Sample> data, List<PulseStartStopIndexes> pulses)
    {
      if (pulses.Count == 0)
        return double.NaN;

      double meanPulseDuration = 0;

      foreach(var pulse in pulses)
      {
        // Subtracting the two timestamps gives a NodaTime Duration, which is converted to a
        // TimeSpan to read the seconds.
        var duration         = data[pulse.Stop].UtcTimeStamp - data[pulse.Start].UtcTimeStamp;
        meanPulseDuration += duration.ToTimeSpan().TotalSeconds;
      }

      var pulseWidth = meanPulseDuration/pulses.Count;

      return pulseWidth;
    }

    /// <summary>
    /// Calculates the interval standard deviation.
    /// </summary>
    /// <param name="intervalMean">The mean value of the interval.</param>
    /// <param name="intervals">The list of intervals.</param>
    /// <returns>The standard deviation of the intervals.</returns>
    private static double CalculateIntervalStdDev(double intervalMean, List<double> intervals)
    {
      if (intervals == null || intervals.Count == 0)
        return double.NaN;

      var sum = 0.0;

      foreach(var i in intervals)
      {
        var diff = i - intervalMean;
        sum += (diff*diff);
      }

      // This is the population variance, dividing by N rather than N - 1. For example, intervals
      // of 1 s and 3 s give a mean of 2, a variance of 1 and a standard deviation of 1.
      var variance = sum/intervals.Count;
      var stdDev   = Math.Sqrt(variance);

      return stdDev;
    }

    /// <summary>
    /// Calculates the interval mean.
    /// </summary>
    /// <param name="data">The collection of samples the pulses refer to.</param>
    /// <param name="pulses">The list of pulse start/stop indexes.</param>
    /// <param name="intervals">Receives the intervals in seconds between consecutive pulse starts.</param>
    /// <returns>The mean interval in seconds.</returns>
    private static double CalculateIntervalMean(List<Sample> data, List<PulseStartStopIndexes> pulses, out List<double> intervals)
    {
      if (pulses.Count < 2)
      {
        intervals = null;
        return double.NaN;
      }

      intervals = new List<double>();

      double total = 0;

      for(int i = 0; i < pulses.Count-1; ++i)
      {
        // Intervals are measured between consecutive pulse starts, so the pulse width does not
        // affect them. N pulses give N - 1 intervals.
        var interval = data[pulses[i+1].Start].UtcTimeStamp - data[pulses[i].Start].UtcTimeStamp;

        // To add the duration, we need to convert to timespan (in seconds)
        total += interval.ToTimeSpan().TotalSeconds;
        intervals.Add(interval.ToTimeSpan().TotalSeconds);
      }

      // To get the mean, total/count where count is the number of interval
      // determinations which is one less than the number of pulses.
      total = total/(pulses.Count-1);

      return total;
    }

    #endregion
  }
}
