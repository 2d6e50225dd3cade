using System.Collections.Generic;

namespace MitaLor.ZenroTo.PowerDetectorLog.Analysis
{
  /// <summary>
  /// Encapsulates the results of a peak interval analysis.
  /// </summary>
  public class PeakIntervalResults
  {
    /// <summary>
    /// Gets or sets the raw pulse positions in samples.
    /// </summary>
    public List<PulseStartStopIndexes> PulseStartIndexes { get; set; }

    /// <summary>
    /// Gets or sets the average interval in seconds.
    /// </summary>
    public double MeanIntervalInSecs { get; set; }

    /// <summary>
    /// Gets or sets the standard deviation of the interval in seconds.
    /// </summary>
    public double StdDeviationIntervalInSecs { get; set; }

    /// <summary>
    /// Gets or sets the average pulse width in seconds.
    /// </summary>
    public double MeanPulseDurationInSecs { get; set; }
  }
}
