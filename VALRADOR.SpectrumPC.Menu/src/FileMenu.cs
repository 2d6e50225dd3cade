/*
 * Exposes the shared static file commands through an instance registered under IFileMenu, so every
 * caller gets the same composite save, save-all, export and print commands and edits the one list
 * of file types that builds the open dialog's filter.
 */
using System.Windows;
using System.Windows.Input;

using Microsoft.Practices.Prism.Commands;

using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
  public class FileMenu : IFileMenu
  {
    public FileMenu()
    {
      OpenFile = new DelegateCommand(OpenFileCommand);
    }

    public CompositeCommand SaveCommand { get { return FileCommands.SaveCommand; } }

    public CompositeCommand SaveAllCommand { get { return FileCommands.SaveAllCommand; } }

    public CompositeCommand ExportCommand { get { return FileCommands.ExportCommand; } }
    public CompositeCommand PrintCommand { get { return FileCommands.PrintCommand; } }


    public ICommand OpenFile { get; private set; }

    /// <summary>
    /// The added entry is read by FileCommands.OpenFile on its next run, so the open dialog offers
    /// this type from then on.
    /// </summary>
    public void RegisterFileExtension(FileExtensionFilter extension)
    {
      FileCommands.FileTypes.Add(extension);
    }

    public void DeregisterFileExtension(FileExtensionFilter extension)
    {
      FileCommands.FileTypes.Remove(extension);
    }


    void OpenFileCommand()
    {
      FileCommands.OpenFileCommand.Execute();
    }
  }
}
