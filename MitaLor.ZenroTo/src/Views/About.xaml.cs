/*
 * About dialog whose constructor fills the EULA box with License.rtf from the executing assembly's
 * folder and shows the entry assembly's version; the IWindow members forward to the Window's own
 * methods.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.ZenroTo.Views
{
	public partial class About : Window, IAboutDialog, IWindow
	{
		public About()
		{
			InitializeComponent();
			// Any failure to find, open or parse the RTF is caught and ignored, so the dialog
			// still opens, just without the license text.
			try
			{
				string filename = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				filename = Path.GetFullPath(Path.Combine(filename + @"\License.rtf"));

				using (FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					FlowDocument doc = new FlowDocument();
					TextRange range = new TextRange(doc.ContentStart, doc.ContentEnd);
					range.Load(fs, DataFormats.Rtf);
					EULA.Document = doc;
				}
			}
			catch
			{
			}
			txtVersion.Text = "Version: " + Assembly.GetEntryAssembly().GetName().Version.ToString(4);
		}

		#region IWindow Implementation
		bool? IWindow.ShowDialog()
		{
			return ShowDialog();
		}

		void IWindow.Show()
		{
			Show();
		}

		System.Windows.Window IWindow.Owner
		{
			get
			{
				return Owner;
			}
			set
			{
				Owner = value;
			}
		}

		#endregion 
	}
}
