/*
 * Defines a Minimize routed command and registers a class binding for it on FrameworkElement, so
 * any element inside a window can raise it to minimize that window.
 */
using System.Windows;
using System.Windows.Input;

namespace MitaLor.SpectrumPC.Infrastructure.Controls
{
    public static class MyRaftingWindowCommands
    {
        private static RoutedUICommand minimize;

        public static RoutedUICommand Minimize
        {
            get { return minimize; }
        }

        /// <summary>
        /// Runs before the first access to Minimize, so the binding is in place whenever the
        /// command is used.
        /// </summary>
        static MyRaftingWindowCommands()
        {
            minimize = new RoutedUICommand(
              "Minimize",
              "Minimize",
              typeof(MyRaftingWindowCommands));

            // Register class command binding
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement),
              new CommandBinding(Minimize,
                new ExecutedRoutedEventHandler(MinimizeCommand_Executed),
                new CanExecuteRoutedEventHandler(MinimizeCommand_CanExecute)));
        }

        private static void MinimizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // e.Source must sit inside a Window, because GetWindow returns null otherwise.
            Window.GetWindow((DependencyObject)e.Source).WindowState = WindowState.Minimized;
            e.Handled = true;
        }
        private static void MinimizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is always enabled, and marking the query handled stops it routing
            // further.
            e.CanExecute = true;
            e.Handled = true;
        }
    }
}
