using System;

namespace VALRADOR.Windows.Controls
{
  /// <summary>
  /// How an operation run by <see cref="ProgressDialog"/> ended.
  /// </summary>
  public class ProgressDialogResult
  {
    /// <summary>True when the user asked to cancel.</summary>
    public bool Cancelled { get; internal set; }

    /// <summary>The exception the operation threw, or null.</summary>
    public Exception Error { get; internal set; }
  }
}
