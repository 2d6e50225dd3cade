/*
 * Wraps a command and passes Execute and CanExecute straight to it. CanExecuteChanged subscribers
 * are attached to CommandManager.RequerySuggested rather than to the wrapped command's own event.
 */
using System;
using System.Windows.Input;

namespace VALRADOR.Windows.Input
{
    public class AutoCanExecuteCommandWrapper : ICommand
    {
        public ICommand WrappedCommand { get; private set; }

        public AutoCanExecuteCommandWrapper(ICommand wrappedCommand)
        {
            if (wrappedCommand == null)
                throw new ArgumentNullException("wrappedCommand");

            this.WrappedCommand = wrappedCommand;
        }

        public void Execute(object parameter)
        {
            this.WrappedCommand.Execute(parameter);
        }

        public bool CanExecute(object parameter)
        {
            return this.WrappedCommand.CanExecute(parameter);
        }

        /// <summary>
        /// Bound controls therefore recheck CanExecute whenever WPF raises RequerySuggested, even
        /// if the wrapped command never raises its own event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }

}
