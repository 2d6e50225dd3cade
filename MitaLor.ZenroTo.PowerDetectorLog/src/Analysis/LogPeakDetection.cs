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
  /// Encapsulates the results of a peak detection analysis of a PowerSensor log.
  /// </summary>
  public class LogPeakDetection : ILogPeakDetection
  {
    #region Private fields

    /// <summary>
    /// Holds null until an analysis completes, and is set back to null whenever a new analysis
    /// starts.
    /// </summary>
    List<int> results;

    /// <summary>
    /// Numbers the analyses started, so that only the newest one sets the <see cref="Results"/>.
    /// </summary>
    int analysisCount;

    #endregion

    #region Public properties

    /// <summary>
    /// Gets or sets the minimum separation between peaks, as a fraction of the analyzed sample count.
    /// </summary>
    public float MinimumSeparation { get; set; }

    /// <summary>
    /// Gets or sets the margin in dB above the average power that a peak must exceed.
    /// </summary>
    public float MarginAboveAvgDb { get; set; }

    /// <summary>
    /// Gets or sets the collection of sample indexes of the peaks found during analysis.
    /// </summary>
    public List<int> Results 
    {
        get
        {
            return results;
        }
        set
        {
            results = value;
            
            // Raised on every assignment, including the null set at the start of each analysis, so
            // listeners see the results cleared first and then the new list.
            ResultsChanged(this, EventArgs.Empty);
        }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="LogPeakDetection"/> class.
    /// </summary>
    public LogPeakDetection()
    {
        // The default 0.1 keeps peaks at least 5% of the analyzed count apart, because the
        // separation is halved before use.
        this.MinimumSeparation = 0.1f;
        this.MarginAboveAvgDb = 6.0f;

        this.results = null;
    }

    #endregion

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
    public void AnalyzeData(List<Sample> data)
    {
      // Clearing first means listeners cannot mistake stale peaks for the result of this call.
      Results = null;
      // The analysis runs in the background, so this returns before any peaks are found.
      AnalyzeAsync(data, 0, data.Count);
    }

    /// <summary>
    /// Analyzes the specified sample data.
    /// </summary>
    /// <param name="data">The collection of samples to analyze.</param>
    /// <param name="startIndex">The start index or first sample to include in the analysis.</param>
    /// <param name="count">The count or number of samples to include in the analysis.</param>
    /// <remarks>
    /// If the <paramref name="startIndex"/> and/or the <paramref name="count"/> specify intervals outside the specified <paramref name="data"/>, they will be truncated to the bounds of the specified <paramref name="data"/>.
    /// </remarks>
    public void AnalyzeDataWithinRange(List<Sample> data, int startIndex, int count)
    {
      startIndex = Math.Max(0, startIndex);
      // The count is capped to the samples remaining after startIndex, so the peak separation
      // follows the samples actually analysed.
      count      = Math.Min(count, data.Count - startIndex);

      Results = null;
      AnalyzeAsync(data, startIndex, count);
    }

    /// <summary>
    /// Analyzes the specified sample data.
    /// </summary>
    /// <param name="data">The collection of samples to analyze.</param>
    /// <param name="startIndex">The start index or first sample to include in the analysis.</param>
    /// <param name="count">The count or number of samples to include in the analysis.</param>
    private async void AnalyzeAsync(List<Sample> data, int startIndex, int count)
    {
      var analysis = Interlocked.Increment(ref analysisCount);
      var analysisResults = await PerformAnalysisAsync(data, startIndex, count);

      // This runs after the await, on the context captured when AnalyzeAsync was called. An
      // analysis that a newer one has overtaken drops its stale results.
      if (analysis == Volatile.Read(ref analysisCount))
        Results = analysisResults;
    }

    /// <summary>
    /// Analyzes the specified sample data, asynchronously.
    /// </summary>
    /// <param name="data">The collection of samples to analyze.</param>
    /// <param name="startIndex">The start index or first sample to include in the analysis.</param>
    /// <param name="count">The count or number of samples to include in the analysis.</param>
    /// <returns>A collection of peak location indexes.</returns>
    private async Task<List<int>> PerformAnalysisAsync(List<Sample> data, int startIndex, int count)
    {
      var func = new Func<List<int>>(() =>
      {
        var sw = new Stopwatch();

        sw.Start();

        var peakIndexes = RunPeakDetectionAnalysis(data, startIndex, count, MinimumSeparation, MarginAboveAvgDb);

        sw.Stop();

        return peakIndexes;
      });

      // The peak search runs on a thread-pool thread so the calling thread is not blocked.
      var peakIndexes = await Task.Run(func);

      return peakIndexes;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Runs the peak detection analysis for a sequence of <see cref="Sample"/>'s stored in the specified list and
    /// returns the indexes of the peaks discovered.
    /// </summary>
    /// <param name="data">A collection of <see cref="Sample"/>'s to search.</param>
    /// <param name="startIndex">The start index or first sample to include in the analysis.</param>
    /// <param name="count">The count or number of samples to include in the analysis.</param>
    /// <param name="separation">The minimum separation between peaks, as a fraction of the analyzed sample count.</param>
    /// <param name="marginDb">The margin in dB above the average power above which a peak is detected.</param>
    /// <returns>A collection of the peak location indexes.</returns>
    private static List<int> RunPeakDetectionAnalysis(List<Sample> data, int startIndex, int count, float separation, float marginDb)
    {
      // Half the requested fraction of the count, never below 3 samples. For example, 1000 samples
      // at 0.1 gives 1000 * 0.1 / 2 = 50.
      var minSeparationBetweenPeaks = (int)Math.Max(3, Math.Min(data.Count, count) * separation / 2.0);

      // The average is taken over the whole list, not only the requested range, and includes
      // samples with a zero frequency. Enumerable.Average throws on an empty list.
      var thresholdDbm = marginDb + data.Average(sample => sample.EstimatedPowerDBm);

      // Find all the samples that are above the threshold, group them together with their respective indexes in the array.
      var query = data
                    .Select((x, i) => new KeyValuePair<Sample, int>(x, i))
                    .Where(pair => pair.Value >= startIndex && pair.Value < (startIndex + count))     // Exclude samples out of the search range.
                    .Where(pair => pair.Key.DetectorFreqHz != 0 && pair.Key.EstimatedPowerDBm > thresholdDbm) // Exclude "zero" samples and those that are below the threshold.
                    .OrderByDescending(x => x.Key.EstimatedPowerDBm);                                         // We're going to be go through them highest to lowest.

      // Extract all above the threshold samples.
      var sampleAndIndexList = query.ToList();

      // If we didn't find any samples that exceed the threshold then no
      // peak is to be found.
      if (sampleAndIndexList.Count == 0)
        return new List<int>();

      // Go through all the above threshold samples and remove those that are less than minSeparationBetweenPeaks away.
      // This will allow the sorted list of above threshold samples to make it easier to find the peaks in the data.
      for (int i = 0; i < sampleAndIndexList.Count; ++i)
      {
        // The list is sorted from highest to lowest power. Each surviving entry therefore removes
        // its weaker neighbours within the separation, and never a stronger one.
        var dataIndex = sampleAndIndexList[i].Value;
        // Count is re-read on every pass, so shrinking the list while looping is fine. The
        // survivors are all at least minSeparationBetweenPeaks apart.
        sampleAndIndexList.RemoveAll(pair => pair.Value != dataIndex && Math.Abs(pair.Value - dataIndex) < minSeparationBetweenPeaks);
      }

      // The peaks were ordered by power for the pruning step and are returned in sample order.
      var peakIndexes = sampleAndIndexList.Select(x => x.Value).OrderBy(x => x).ToList();

      return peakIndexes;
    }

    #endregion
  }
}
