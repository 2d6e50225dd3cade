/*
 * Holds three flags, fixed at construction, that ProgressDialog.Execute reads once while building
 * its window: the sub-label and the Cancel button are collapsed when their flags are false, and
 * the bar is indeterminate when its flag is true.
 */
namespace VALRADOR.Windows.Controls
{
  /// <summary>
  /// What a <see cref="ProgressDialog"/> shows beside its label.
  /// </summary>
  public class ProgressDialogSettings
  {
    public ProgressDialogSettings(bool showSubLabel, bool showCancelButton, bool showProgressBarIndeterminate)
    {
      ShowSubLabel = showSubLabel;
      ShowCancelButton = showCancelButton;
      ShowProgressBarIndeterminate = showProgressBarIndeterminate;
    }

    public bool ShowSubLabel { get; private set; }

    public bool ShowCancelButton { get; private set; }

    public bool ShowProgressBarIndeterminate { get; private set; }
  }
}
