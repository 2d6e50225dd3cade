// Stand-in for the WPFFolderBrowser library: the members ModalDialogService calls, handing on to
// the framework's WinForms FolderBrowserDialog.
using System.Windows;
using System.Windows.Interop;

namespace WPFFolderBrowser
{
    public class WPFFolderBrowserDialog
    {
        private readonly string title;

        public WPFFolderBrowserDialog()
        {
        }

        public WPFFolderBrowserDialog(string title)
        {
            this.title = title;
        }

        public string InitialDirectory { get; set; }

        /// <summary>The folder chosen.</summary>
        public string FileName { get; private set; }

        public bool? ShowDialog(Window owner)
        {
            // The title is shown as the WinForms Description, the text above the folder tree,
            // rather than as the window caption.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = title ?? string.Empty, SelectedPath = InitialDirectory ?? string.Empty })
            {
                var ownerHandle = owner == null ? null : new Win32Owner(new WindowInteropHelper(owner).Handle);
                if (dialog.ShowDialog(ownerHandle) != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
                FileName = dialog.SelectedPath;
                return true;
            }
        }

        private class Win32Owner : System.Windows.Forms.IWin32Window
        {
            public Win32Owner(System.IntPtr handle)
            {
                Handle = handle;
            }

            public System.IntPtr Handle { get; private set; }
        }
    }
}
