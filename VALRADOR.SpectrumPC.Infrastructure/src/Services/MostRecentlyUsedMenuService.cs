/*
 * Keeps a recent-files menu in step with a MostRecentlyUsedItems list. InitializeServiceAndMenu
 * must be called first with a non-null menu, command and list, otherwise adding and removing throw
 * NullReferenceException. Each add or remove changes the list and then rebuilds the whole menu, so
 * the menu reflects the list's current order, with every entry bound to the same open-file
 * command.
 */
using System;
using System.IO;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using VALRADOR.Windows.MVVM;
using VALRADOR.Windows.Utils;

namespace MitaLor.SpectrumPC.Infrastructure.Services
{
	public class MostRecentlyUsedMenuService
	{
		private MostRecentlyUsedItems mostRecentlyUsedItems;
		private MenuItemNode recentFilesMenu;
		private ICommand openFileCommand;

		public virtual void InitializeServiceAndMenu(MenuItemNode recentFilesMenu, ICommand openFileCommand, MostRecentlyUsedItems mostRecentlyUsedItems)
		{
			if (recentFilesMenu == null || mostRecentlyUsedItems == null || openFileCommand == null) {
				throw new NullReferenceException();
			}

			this.recentFilesMenu = recentFilesMenu;
			this.mostRecentlyUsedItems = mostRecentlyUsedItems;
			this.openFileCommand = openFileCommand;

			AddItemsToMenu();
		}

		public virtual void AddFile(String filename)
		{
			CheckFields();
			if (filename == null) {
				throw new NullReferenceException();
			}

			mostRecentlyUsedItems.Add(filename);
			AddItemsToMenu();
		}

		// Returns the filename back from the Node if the file exists
		// Returns null and deletes the node if the file does not exist
		public String GetFilenameFromNodeAndRemoveIfFileDoesNotExist(MostRecentlyUsedMenuItemNode mruMenuItem)
		{
			if (mruMenuItem == null) {
				return null;
			}

			String fileName = mruMenuItem.Filename;
			if (File.Exists(fileName)) {
				return fileName;
			}
			
			// A missing file is removed from the list, and that removal also rebuilds the menu.
			RemoveFile(fileName);
			return null;
		}

		public virtual void RemoveFile(String filename)
		{
			CheckFields();
			if (filename == null) {
				throw new NullReferenceException();
			}

			mostRecentlyUsedItems.Remove(filename);
			AddItemsToMenu();
		}

		public virtual void RemoveFile(MostRecentlyUsedMenuItemNode fileNode)
		{
			CheckFields();
			if (fileNode == null) {
				throw new NullReferenceException();
			}

			RemoveFile(fileNode.Filename);
		}

		private void CheckFields()
		{
			if (recentFilesMenu == null || mostRecentlyUsedItems == null || openFileCommand == null) {
				throw new NullReferenceException();
			}
		}

		private void AddItemsToMenu()
		{
			// The menu is rebuilt from scratch, with 1-based access-key labels and SortIndex taken
			// from the enumeration order, e.g. the second item C:\a\b.txt shows as "_2: b.txt"
			// with SortIndex 1.
			recentFilesMenu.Children.Clear();

			int index = 0;
			foreach (var filename in mostRecentlyUsedItems.ItemsEnumerable()) {
				string text = string.Format("_{0}: {1}", index + 1, Path.GetFileName(filename));
				var menuItem = new MostRecentlyUsedMenuItemNode(DefaultTopLevelMenuNames.File,filename) { Text = text, ImageSource = null, Command = openFileCommand, SortIndex = index };
				recentFilesMenu.Children.Add(menuItem);
				index++;
			}
			AddPlaceholderIfNecessary();
		}

		private void AddPlaceholderIfNecessary()
		{
			// An empty list gets a disabled "(none)" item, since that item's command's CanExecute
			// always returns false.
			if (mostRecentlyUsedItems.Count == 0) {
				recentFilesMenu.Children.Add(new MenuItemNode() { Command = new DelegateCommand(() => { }, () => false), Text = "(none)" });
			}
		}
	}
}
