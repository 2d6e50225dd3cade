using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace VALRADOR.Windows.Controls
{
  /// <summary>
  /// A modal window that runs an operation on a background thread and shows its progress, with a
  /// Cancel button the operation polls through <see cref="Current"/>.
  /// </summary>
  public static class ProgressDialog
  {
    [ThreadStatic]
    private static ProgressDialogContext current;

    /// <summary>The context of the operation running on the calling thread; null outside one.</summary>
    public static ProgressDialogContext Current
    {
      get { return current; }
    }

    /// <summary>
    /// Shows the dialog, runs the operation on a background thread and closes the dialog when the
    /// operation ends.
    /// </summary>
    public static ProgressDialogResult Execute(Window owner, string caption, string label, Action operation, ProgressDialogSettings settings)
    {
      var result = new ProgressDialogResult();
      var subLabel = new TextBlock { Margin = new Thickness(0, 4, 0, 0), Visibility = settings.ShowSubLabel ? Visibility.Visible : Visibility.Collapsed };
      var bar = new ProgressBar { Height = 18, Margin = new Thickness(0, 8, 0, 0), IsIndeterminate = settings.ShowProgressBarIndeterminate };
      var cancel = new Button { Content = "Cancel", Width = 80, Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, Visibility = settings.ShowCancelButton ? Visibility.Visible : Visibility.Collapsed };
      var panel = new StackPanel { Margin = new Thickness(12) };
      panel.Children.Add(new TextBlock { Text = label });
      panel.Children.Add(subLabel);
      panel.Children.Add(bar);
      panel.Children.Add(cancel);
      var window = new Window
      {
        Title = caption,
        Owner = owner,
        Content = panel,
        Width = 360,
        SizeToContent = SizeToContent.Height,
        ResizeMode = ResizeMode.NoResize,
        ShowInTaskbar = false,
        WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
      };
      var context = new ProgressDialogContext((percent, message) => window.Dispatcher.BeginInvoke(new Action(() =>
      {
        bar.Value = percent;
        subLabel.Text = message;
      })));
      bool finished = false;
      cancel.Click += (s, e) => context.Cancel();
      // Closing the window while the operation runs asks it to cancel; the window closes when it ends.
      window.Closing += (s, e) =>
      {
        if (!finished)
        {
          context.Cancel();
          e.Cancel = true;
        }
      };
      window.Loaded += (s, e) => Task.Run(() =>
      {
        current = context;
        try
        {
          operation();
        }
        catch (Exception ex)
        {
          result.Error = ex;
        }
        finally
        {
          current = null;
        }
      }).ContinueWith(t =>
      {
        finished = true;
        window.Close();
      }, TaskScheduler.FromCurrentSynchronizationContext());
      window.ShowDialog();
      result.Cancelled = context.CheckCancellationPending();
      return result;
    }
  }
}
