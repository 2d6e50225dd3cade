using System.Windows;

namespace VALRADOR.Windows.MVVM
{
  /// <summary>
  /// Public interface needed by MVVMDialog.
  /// </summary>
  public interface IDialogView
  {
    /// <summary>
    /// Show the dialog.
    /// </summary>
    /// <returns>Result of dialog:  True is OK, False is Cancel.</returns>
    bool? ShowDialog();

    /// <summary>
    /// Get or sets owner
    /// </summary>
    Window Owner { get; set; }

    /// <summary>
    /// Gets or sets data context.
    /// </summary>
    object DataContext { get; set; }

    /// <summary>
    /// Close the window.
    /// </summary>
    void Close();
   }
}
