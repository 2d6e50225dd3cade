using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Infrastructure.Services;
using VALRADOR.Windows.MVVM;
using VALRADOR.Windows.Utils;

namespace MitaLor.SpectrumPC.Common
{
	/// <summary>
	/// Joins the common parts: the "Recent Files" submenu of the File menu, kept in the program's
	/// settings and filled from AddFileToMostRecentlyUsedMenu events, whose items open their file
	/// through FileOpenEvent (an error is shown as File > Open shows one); and HTML files in
	/// FileOpenEvent (the help pages), which go to the system's program for them.
	/// </summary>
	public class CommonModule : IModule
	{
		private readonly IMenuService menuService;
		private readonly IEventAggregator events;
		private readonly IDialogService dialogs;
		private readonly MostRecentlyUsedMenuService recentFiles = new MostRecentlyUsedMenuService();

		public CommonModule(IMenuService menuService, IEventAggregator events, IDialogService dialogs)
		{
			this.menuService = menuService;
			this.events = events;
			this.dialogs = dialogs;
		}

		public void Initialize()
		{
			var recentFilesMenu = new MenuItemNode(DefaultTopLevelMenuNames.File) { Text = "Recent _Files", SortIndex = 99 };
			menuService.RegisterMenu(recentFilesMenu);
			var items = new MostRecentlyUsedItems(8, ZenroTo.Properties.Settings.Default, "RecentFiles");
			recentFiles.InitializeServiceAndMenu(recentFilesMenu, new DelegateCommand<MostRecentlyUsedMenuItemNode>(OpenRecentFile), items);

			events.GetEvent<AddFileToMostRecentlyUsedMenu>().Subscribe(recentFiles.AddFile);
			events.GetEvent<FileOpenEvent>().Subscribe(OpenHtmlFiles);
		}

		private void OpenRecentFile(MostRecentlyUsedMenuItemNode node)
		{
			string file = recentFiles.GetFilenameFromNodeAndRemoveIfFileDoesNotExist(node);
			if (file != null)
			{
				var args = new FileOpenEventArgs(new[] { file });
				events.GetEvent<FileOpenEvent>().Publish(args);
				FileNoticationMessage err = args.Errors.FirstOrDefault();
				if (err != null)
					dialogs.ShowException(string.Format("There was a problem opening the file \"{0}\":\n\n{1}", Path.GetFileName(err.File), err.Error), DialogImage.Warning);
			}
		}

		private static void OpenHtmlFiles(FileOpenEventArgs args)
		{
			string[] html = { FileExtensions.HtmlFileExtension, FileExtensions.HtmFileExtension };
			foreach (string file in args.FileNames.Where(x => html.Contains(Path.GetExtension(x), StringComparer.OrdinalIgnoreCase)))
			{
				Process.Start(file);
			}
		}
	}
}
