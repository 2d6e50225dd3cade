using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;

using VALRADOR.Windows.MVVM;

using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
  public static class FileCommands
  {
    static FileCommands()
    {
      // This list starts empty and is filled through FileMenu.RegisterFileExtension. OpenFile
      // builds its dialog filter from whatever is registered at the time of the call.
      FileTypes = new List<FileExtensionFilter>();

      //these are basic tools, and as such everything else can defer to us if they need. Using a composite command to bundle things works due to how DelegateCommand.AddCanExecuteChanged works
      //http://msdn.microsoft.com/en-us/library/dd782937.aspx       
      ExportCommand = new CompositeCommand(true);
      // With true, each composite takes part in IActiveAware, so only registered commands that are
      // active count for CanExecute and Execute.
      PrintCommand = new CompositeCommand(true);
      SaveCommand = new CompositeCommand(true);
      SaveAllCommand = new CompositeCommand(true);

      OpenFileCommand = new DelegateCommand(OpenFile);
      ExitApplicationCommand = new DelegateCommand(ExitApplication);

      QuickStartCommand = new DelegateCommand(QuickStart);

      AboutCommand = new DelegateCommand(About);
      LaunchWebSiteCommand = new DelegateCommand(() => Process.Start("http://www.vendor-site.example"));
      HelpCommand = new DelegateCommand(StartHelp);
      OpenSourceCommand = new DelegateCommand(StartOpenSource);
    }

    private static void StartOpenSource()
    {
      // Help pages are found next to this assembly, not relative to the current directory.
      string exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

      string licensePath = Path.Combine(exePath + @"\Help\opensource.html");
      licensePath = Path.GetFullPath(licensePath);

      //fire the event
      IEventAggregator eventAggregator = (IEventAggregator)ServiceLocator.Current.GetService(typeof(IEventAggregator));
      // Unlike QuickStart, this gives the page to FileOpenEvent subscribers instead of the
      // system's default program.
      eventAggregator.GetEvent<FileOpenEvent>().Publish(new FileOpenEventArgs(new string[] { licensePath }));
    }


    public static DelegateCommand OpenSourceCommand { get; private set; }

    public static DelegateCommand OpenFileCommand { get; private set; }


    /// <summary>
    /// The save command. You can register with this to capture save events
    /// </summary>
    public static CompositeCommand SaveCommand { get; private set; }

    public static CompositeCommand SaveAllCommand { get; private set; }

    public static CompositeCommand ExportCommand { get; private set; }

    /// <summary>
    /// The print command. You can register with this to capture print events
    /// </summary>
    public static CompositeCommand PrintCommand { get; private set; }

    public static DelegateCommand ExitApplicationCommand { get; private set; }

    public static DelegateCommand AboutCommand { get; private set; }
    public static DelegateCommand QuickStartCommand { get; private set; }

    public static List<FileExtensionFilter> FileTypes { get; set; }

    public static DelegateCommand LaunchWebSiteCommand { get; private set; }

    public static DelegateCommand HelpCommand { get; private set; }


    static void StartHelp()
    {
      var dialog = ServiceLocator.Current.GetInstance<IDialogService>();
      dialog.ShowMessage("Someday..someday...", "Help is not implemented",
        DialogButton.OK, DialogImage.Information);

    }

    static void QuickStart()
    {
      string exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

      string noticesPath = Path.Combine(exePath + @"\Help\quickstart guide.html");
      noticesPath = Path.GetFullPath(noticesPath);

      // This opens the page in whatever program the system associates with the file.
      System.Diagnostics.Process.Start(noticesPath);
    }


    /// <summary>
    /// Shows the window that describes the software
    /// </summary>
    static void About()
    {
      IAboutDialog dlg = ServiceLocator.Current.GetInstance<IAboutDialog>();
      // The dialog is owned by the main window, so it stays above it while modal.
      dlg.Owner = Application.Current.MainWindow;
      dlg.ShowDialog();
    }

    /// <summary>
    /// Asks for files of the registered types and announces them to be opened
    /// </summary>
    static void OpenFile()
    {
      // Only "*" is put in front, so extensions are expected to carry their leading dot.
      var allExtensions = from x in FileTypes
                          from y in x.Extensions
                          select "*" + y;

      var allTypeExtenions = from x in FileTypes
                             select x.Name + "|" + string.Join(";", x.Extensions.Select(y => "*" + y));

      // For example, type A with .spc and type B with .txt and .csv gives "All
      // Types|*.spc;*.txt;*.csv|A|*.spc|B|*.txt;*.csv". The combined entry comes first, so it is
      // the default.
      string filter = string.Format("All Types|{0}|{1}",
        string.Join(";", allExtensions),
       string.Join("|", allTypeExtenions));

      IDialogService d = ServiceLocator.Current.GetInstance<IDialogService>();
      var paths = d.OpenFileDialogMulti(filter);

      // Cancelling the dialog is taken to mean either no paths or one empty path.
      if (paths.Length == 0 || paths[0] == string.Empty)
        return;

      //fire the event
      IEventAggregator eventAggregator = (IEventAggregator)ServiceLocator.Current.GetService(typeof(IEventAggregator));
      FileOpenEventArgs fo = new FileOpenEventArgs(paths);
      eventAggregator.GetEvent<FileOpenEvent>().Publish(fo);

      //see if any of the file notifications indicated an error
      if (fo.Errors.Any())
      {
        // A single error is shown in a message box, while two or more are listed in a grid window.
        if (fo.Errors.Count() == 1)
        {
          var err = fo.Errors.First();
          string msg = string.Format("There was a problem opening the file \"{0}\":\n\n{1}", Path.GetFileName(err.File), err.Error);
          d.ShowException(msg, DialogImage.Warning);
        }
        else
        {

          FileNotificationView view = new FileNotificationView(fo.Errors) { };
          view.ShowDialog();
        }
      }
    }

    /// <summary>
    /// Runs the query to try to get the application to close, and fires an event to say it might be about to close
    /// </summary>
    static void ExitApplication()
    {
      IEventAggregator eventAggregator = (IEventAggregator)ServiceLocator.Current.GetService(typeof(IEventAggregator));
      ApplicationExitEventArgs exitArgs = new ApplicationExitEventArgs();
      // Any subscriber can stop the shutdown by setting Cancel on the shared args.
      eventAggregator.GetEvent<ApplicationExitEvent>().Publish(exitArgs);

      if (!exitArgs.Cancel)
        Application.Current.Shutdown();
    }
  }
}
