/*
 * The Float, Dock, Close and Close-all-files actions act on whatever object was last set as
 * ActiveWindow. Setting that property raises CanExecuteChanged on all four commands, so bound menu
 * items check again whether they are enabled. Each check returns false unless the active object is
 * a DockingViewBase. Float and dock defer to that view's own commands, and close uses its Closable
 * flag. Close-all acts on no view; it publishes CloseAllFilesEvent to its subscribers.
 */
using System.Windows;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;

using VALRADOR.Windows.MVVM;

using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Infrastructure.Views;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
  /// <summary>
  /// Actions related to windows and managing them
  /// </summary>
  static class WindowCommands
  {
    /// <summary>
    /// Backing field; assign through ActiveWindow so the change notifications fire.
    /// </summary>
    static object activeWindow;
    public static object ActiveWindow
    {
      get { return activeWindow; }
      set
      {
        activeWindow = value;
        CloseCommand.RaiseCanExecuteChanged();
        FloatCommand.RaiseCanExecuteChanged();
        DockCommand.RaiseCanExecuteChanged();

        CloseAllFilesCommand.RaiseCanExecuteChanged();
      }
    }

    static WindowCommands()
    {
      FloatCommand = new DelegateCommand(Float,CanFloat);
      DockCommand = new DelegateCommand(Dock,CanDock);
      CloseCommand = new DelegateCommand(Close,CanClose);
      // Close-all reuses CanClose, so it is enabled only while the active view is a closable
      // DockingViewBase.
      CloseAllFilesCommand = new DelegateCommand(CloseAllFiles, CanClose);
    }

  

    public static DelegateCommand FloatCommand{ get; private set; }
    public static DelegateCommand DockCommand { get; private set; }
    public static DelegateCommand CloseCommand { get; private set; }

    public static DelegateCommand CloseAllFilesCommand { get; private set; }


    static void CloseAllFiles()
    {
      //fire the event
      IEventAggregator eventAggregator = (IEventAggregator)ServiceLocator.Current.GetService(typeof(IEventAggregator));
      // The payload is a bare object, so the event carries no data.
      eventAggregator.GetEvent<CloseAllFilesEvent>().Publish(new object ());
    }

    static bool CanFloat()
    {
      if (activeWindow == null)
        return false;

      var target = activeWindow as DockingViewBase;
      if (target == null)
        return false;

      return target.Float .CanExecute();
    }

    static bool CanDock()
    {
      if (activeWindow == null)
        return false;

      var target = activeWindow as DockingViewBase;
      if (target == null)
        return false;

      return target.Dock.CanExecute();
    }

    static bool CanClose()
    {
      if (activeWindow == null)
        return false;

      var target = activeWindow as DockingViewBase;
      if (target == null)
        return false;

      return target.Closable;
    }


    static void Float()
    {
      (ActiveWindow as DockingViewBase).Float.Execute();
    }


    static void Dock()
    {
      (ActiveWindow as DockingViewBase).Dock.Execute();
    }

    static void Close()
    {
      (ActiveWindow as DockingViewBase).Close();
    }

  }
}
