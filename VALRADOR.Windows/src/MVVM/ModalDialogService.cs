using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using WPFFolderBrowser;
using System.Windows.Threading;
using System.Windows.Media;
using VALRADOR.Windows.Controls;

namespace VALRADOR.Windows.MVVM
{
    /// <summary>
    /// This class provides an implementation of a modal dialog service. Modal dialog services show dialogs,
    /// and also make sure that any interaction with the dialogs are only on the main thread. 
    /// </summary>
    public class ModalDialogService : IDialogService
    {
        /// <summary>
        /// Constructor. Initializes an instance of the ModalDialogService class.
        /// </summary>
        public ModalDialogService()
        {
            // Application.Current and its MainWindow must exist when this is constructed, or this
            // throws. Calls from other threads are later marshalled to this captured dispatcher.
            this.mainDispatcher = System.Windows.Application.Current.MainWindow.Dispatcher;
        }

        /// <summary>
        /// Shows an exception message. An exception message is a fixed dialog that contains an error icon
        /// and an OK button.
        /// </summary>
        /// <param name="message">Message to show.</param>
        /// <returns>An OK response.</returns>
        public DialogResponse ShowException(string message, DialogImage image = DialogImage.Error)
        {
            // Off-thread callers re-enter this method on the main thread through Invoke.
            if (this.mainDispatcher.CheckAccess())
            {
                MessageBoxHelper.PrepToCenterMessageBoxOnWindow(System.Windows.Application.Current.MainWindow);
                System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, message, "Error", MessageBoxButton.OK, GetImage(image));
                // OK is returned no matter how the box was closed.
                return DialogResponse.OK;
            }
            else
            {
                // Invoke is synchronous, so the calling thread blocks until the user closes the
                // box. If the main thread is waiting on that caller, neither proceeds.
                return (DialogResponse)this.mainDispatcher.Invoke(new Func<DialogResponse>(() => this.ShowException(message, image)));
            }
        }

        /// <summary>
        /// Shows a message dialog.
        /// </summary>
        /// <param name="message">Message to show.</param>
        /// <param name="caption">Caption of the dialog.</param>
        /// <param name="button">Buttons to show.</param>
        /// <param name="image">Image to show.</param>
        /// <returns>The response that came from the dialog.</returns>
        public DialogResponse ShowMessage(string message, string caption, DialogButton button, DialogImage image)
        {
            if (this.mainDispatcher.CheckAccess())
            {
                MessageBoxHelper.PrepToCenterMessageBoxOnWindow(System.Windows.Application.Current.MainWindow);
                // GetButton and GetImage throw on unknown enum values before any box is shown.
                return GetResponse(System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, message, caption, GetButton(button), GetImage(image)));
            }
            else
            {
                return (DialogResponse)this.mainDispatcher.Invoke(
                    new Func<DialogResponse>(() => this.ShowMessage(message, caption, button, image)));
            }
        }

        /// <summary>
        /// Opens a file dialog.
        /// </summary>
        /// <param name="filter">Standard WPF file filter.</param>
        /// <returns>File name that was selected.</returns>
        public string OpenFileDialog(string filter)
        {
            // Unlike the message methods, the file and folder dialogs are not marshalled to the
            // main dispatcher. They run on the caller's thread.
            OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true,
                Filter = filter
            };
            // The ShowDialog result is ignored. On cancel, FileName stays empty, so an empty
            // string means cancelled.
            dialog.ShowDialog();
            return dialog.FileName;
        }

        /// <summary>
        /// Opens a file dialog that allows for multiple selection.
        /// </summary>
        /// <param name="filter">Standard WPF file filter.</param>
        /// <returns>List of file names that were selected.</returns>
        public string[] OpenFileDialogMulti(string filter)
        {
            OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = true,
                Filter = filter
            };
            dialog.ShowDialog();
            // On cancel, FileNames is an empty array.
            return dialog.FileNames;
        }

        /// <summary>
        /// Shows a SaveFile dialog.
        /// </summary>
        /// <param name="filter">Standard WPF file filter.</param>
        /// <returns>File name that was selected.</returns>
        public string SaveFileDialog(string filter, string enforcedExtension, string dialogTitle)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog()
            {
                AddExtension = true,
                Filter = filter,
                ValidateNames = true,
                Title = dialogTitle
            };
            dialog.ShowDialog();
            string filename = dialog.FileName;
            // The extension is appended only when enforcedExtension contains a dot and differs
            // from the chosen extension. With ".cfg", "setup.txt" becomes "setup.txt.cfg". A
            // cancelled dialog returns empty and is left alone.
            if (!string.IsNullOrEmpty(enforcedExtension) && !string.IsNullOrEmpty(filename) && enforcedExtension.Contains(".") && Path.GetExtension(filename) != enforcedExtension)
            {
                // Automatically append a specific file extension of the user didn't
                filename += enforcedExtension;
            }
            return filename;
        }

        /// <summary>
        /// Shows a folder dialog and returns the folder name chosen by the user.
        /// </summary>
        /// <returns>Folder that was selected or String.Empty if it was cancelled.</returns>
        public string ShowFolderDialog(string initialDirectory)
        {
            var dialog = new WPFFolderBrowserDialog()
            {
                InitialDirectory = initialDirectory
            };
            // ShowDialog returns a nullable bool, and only an explicit true counts. false and null
            // both give String.Empty.
            return (dialog.ShowDialog(System.Windows.Application.Current.MainWindow) == true) ? dialog.FileName : string.Empty;
        }

        /// <summary>
        /// Shows a folder dialog and returns the folder name chosen by the user.
        /// </summary>
        /// <returns>Folder that was selected or String.Empty if it was cancelled.</returns>
        public string ShowFolderDialog(string initialDirectory, string title)
        {
            var dialog = new WPFFolderBrowserDialog(title)
            {
                InitialDirectory = initialDirectory
            };
            // Same as the overload above, but with a caption for the dialog.
            return (dialog.ShowDialog(System.Windows.Application.Current.MainWindow) == true) ? dialog.FileName : string.Empty;
        }

        /// <summary>
        /// Shows a Color dialog and returns the color the user has selected
        /// </summary>
        /// <returns>Color that was selected or null if it was cancelled.</returns>
        public Color? ShowColorDialog(Color initialColor)
        {
            var dialog = new ColorPickerStandardDialog()
            {
                InitialColor = initialColor
            };
            // Cancel or a null result gives null rather than the initial colour.
            return dialog.ShowDialog() == true ? (Color?)dialog.SelectedColor : null;
        }

        public ProgressDialogResult ExecuteProgressDialog(string caption, string label, Action<ProgressDialogContext> operation, ProgressDialogSettings settings)
        {
            // The dialog is always owned by the main window.
            return ProgressDialog.Execute(Application.Current.MainWindow, caption, label, () =>
            {
                // ProgressDialog.Current is read when the operation runs, not when this method is
                // called.
                operation(ProgressDialog.Current);
            }, settings);
        }

        /// <summary>
        /// Set only in the constructor. Every cross-thread call depends on it.
        /// </summary>
        private readonly Dispatcher mainDispatcher;

        /// <summary>
        /// Gets a message box button from a dialog button.
        /// </summary>
        /// <param name="button">Dialog button.</param>
        /// <returns>Message box button.</returns>
        private static MessageBoxButton GetButton(DialogButton button)
        {
            // Each DialogButton needs a case here. Any other value throws instead of falling back
            // to a default.
            switch (button)
            {
                case DialogButton.OK:
                    return MessageBoxButton.OK;
                case DialogButton.OKCancel:
                    return MessageBoxButton.OKCancel;
                case DialogButton.YesNo:
                    return MessageBoxButton.YesNo;
                case DialogButton.YesNoCancel:
                    return MessageBoxButton.YesNoCancel;
                default:
                    throw new ArgumentOutOfRangeException("button", "Invalid button");
            }
        }

        /// <summary>
        /// Gets a message box image from a dialog image.
        /// </summary>
        /// <param name="image">Dialog image.</param>
        /// <returns>Message box image.</returns>
        private static MessageBoxImage GetImage(DialogImage image)
        {
            switch (image)
            {
                case DialogImage.Asterisk:
                    return MessageBoxImage.Asterisk;
                // Error, Hand and Stop all map to the same icon, as do Information and Asterisk,
                // and Warning and Exclamation.
                case DialogImage.Error:
                    return MessageBoxImage.Hand;
                case DialogImage.Exclamation:
                    return MessageBoxImage.Exclamation;
                case DialogImage.Hand:
                    return MessageBoxImage.Hand;
                case DialogImage.Information:
                    return MessageBoxImage.Asterisk;
                case DialogImage.None:
                    return MessageBoxImage.None;
                case DialogImage.Question:
                    return MessageBoxImage.Question;
                case DialogImage.Stop:
                    return MessageBoxImage.Hand;
                case DialogImage.Warning:
                    return MessageBoxImage.Exclamation;
                default:
                    throw new ArgumentOutOfRangeException("image", "Invalid image");
            }
        }

        /// <summary>
        /// Gets a dialog response from a message box response.
        /// </summary>
        /// <param name="result">Message box response.</param>
        /// <returns>Dialog response.</returns>
        private static DialogResponse GetResponse(MessageBoxResult result)
        {
            // These cases cover every member of MessageBoxResult, so the default case is reached
            // only by a value cast from an undefined number.
            switch (result)
            {
                case MessageBoxResult.Cancel:
                    return DialogResponse.Cancel;
                case MessageBoxResult.No:
                    return DialogResponse.No;
                case MessageBoxResult.None:
                    return DialogResponse.None;
                case MessageBoxResult.OK:
                    return DialogResponse.OK;
                case MessageBoxResult.Yes:
                    return DialogResponse.Yes;
                default:
                    throw new ArgumentOutOfRangeException("result", "Invalid result");
            }
        }
    }
}
