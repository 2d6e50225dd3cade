using System;
using System.Windows.Controls;
using System.Windows.Media;
using VALRADOR.Windows.Controls;

namespace VALRADOR.Windows.MVVM
{
  /// <summary>
  /// Available methods to perform popups.
  /// </summary>
  /// 
  public interface IDialogService
  {
    /// <summary>
    /// Show an exception.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="image">The image.</param>
    /// <returns>Result of dialog</returns>
    DialogResponse ShowException(string message, DialogImage image = DialogImage.Error);

    /// <summary>
    /// Shows a message.
    /// </summary>
    /// <param name="message">Message for the dialog</param>
    /// <param name="caption">Caption for the dialog</param>
    /// <param name="button">Buttons to appear</param>
    /// <param name="image">Image to appear</param>
    /// <returns>Result of dialog</returns>
    DialogResponse ShowMessage(string message, string caption, DialogButton button, DialogImage image);

    /// <summary>
    /// Open a file dialog.
    /// </summary>
    /// <param name="filter">Filter of files.</param>
    /// <returns>Filename</returns>
    string OpenFileDialog(string filter);

    /// <summary>
    /// Open a file dialog that supports multiple files.
    /// </summary>
    /// <param name="filter">Filter of files.</param>
    /// <returns>List of filenames</returns>
    string[] OpenFileDialogMulti(string filter);

    /// <summary>
    /// Open a save file dialog.
    /// </summary>
    /// <param name="filter">File types and extensions.</param>
    /// <param name="enforcedExtension">If not null, the extension to add if not found in the filename chosen by user.</param>
    /// <param name="dialogTitle">If not null, the title to use in the save file dialog.</param>
    /// <returns>Filename chosen by user.</returns>
    string SaveFileDialog(string filter, string enforcedExtension = null, string dialogTitle = null);

    /// <summary>
    /// Open a folder dialog.
    /// </summary>
    /// <param name="initialDirectory">Initial directory to search.</param>
    /// <returns>Directory chosen by user.</returns>
    string ShowFolderDialog(string initialDirectory);

    /// <summary>
    /// Open a folder dialog.
    /// </summary>
    /// <param name="initialDirectory">Initial directory to search.</param>
    /// <param name="title">Title of the dialog.</param>
    /// <returns>Directory chosen by user.</returns>
    string ShowFolderDialog(string initialDirectory, string title);

    /// <summary>
    /// Open a color dialog.
    /// </summary>
    /// <param name="initialColor">Initial color to display.</param>
    /// <returns>Color chosen (if OK clicked on dialog), null if Cancel.</returns>
    Color? ShowColorDialog(Color initialColor);

    /// <summary>
    /// Executes a long running operation showing a modal progress dialog.
    /// </summary>
    /// <param name="caption">The caption.</param>
    /// <param name="label">The label to display next to progress bar.</param>
    /// <param name="operation">The operation to execute.</param>
    /// <param name="settings">The settings for the dialog.</param>
    /// <returns>The result of the operation.</returns>
    ProgressDialogResult ExecuteProgressDialog(string caption, string label, Action<ProgressDialogContext> operation, ProgressDialogSettings settings);
  }
}
