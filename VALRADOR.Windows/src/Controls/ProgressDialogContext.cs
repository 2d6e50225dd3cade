using System;

namespace VALRADOR.Windows.Controls
{
  /// <summary>
  /// What an operation run by <see cref="ProgressDialog"/> sees: it reports progress and polls for
  /// the user's Cancel.
  /// </summary>
  public class ProgressDialogContext
  {
    private readonly Action<int, string> report;
    private volatile bool cancellationPending;

    internal ProgressDialogContext(Action<int, string> report)
    {
      this.report = report;
    }

    /// <summary>Shows the percentage on the bar and the message in the sub-label.</summary>
    public void Report(int percent, string message)
    {
      report(percent, message);
    }

    /// <summary>True once the user has asked to cancel.</summary>
    public bool CheckCancellationPending()
    {
      return cancellationPending;
    }

    internal void Cancel()
    {
      cancellationPending = true;
    }
  }
}
