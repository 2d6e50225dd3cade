/*
 * Window that lists file-open error messages; FileCommands.OpenFile shows it when more than one
 * error comes back, and the constructor binds the messages to the data list.
 */
using System.Collections.Generic;
using System.Windows;

using MitaLor.SpectrumPC.Infrastructure.Events;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
  /// <summary>
  /// Interaction logic for FileNotificationView.xaml
  /// </summary>
  public partial class FileNotificationView : Window
  {
    public IEnumerable<FileNoticationMessage> FileNotifications { get; private set; }

    public FileNotificationView(IEnumerable<FileNoticationMessage> messages)
    {
      FileNotifications = messages;
      InitializeComponent();

      data.ItemsSource = messages;
    }
  }

}
