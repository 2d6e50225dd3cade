using System;
using System.Windows.Input;

namespace VALRADOR.Windows.Input
{
    /// <summary>
    /// This is a command whose sole purpose is to 
    /// relay its functionality to a target command,
    /// raising CanExecuteChanged whenever the target command does.
    /// </summary>
    public class StaticRelayCommand : ICommand
    {
        //Helper
        private event EventHandler canExecuteChanged = delegate { /* do nothing */ };
        private ICommand targetCommand;


        /// <summary>
        /// Target Command
        /// </summary>
        public ICommand TargetCommand
        {
            get { return this.targetCommand; }
            set
            {
                // This is a reference comparison. Assigning the same command again does nothing
                // and raises no event.
                if (this.targetCommand != value)
                {
                    if (this.targetCommand != null)
                    {
                        // Unsubscribe from the old target first. Otherwise it keeps a reference to
                        // this relay and keeps forwarding notifications.
                        this.targetCommand.CanExecuteChanged -= this.UpdateExecuteChanged;
                    }

                    this.targetCommand = value;
                    if (this.targetCommand != null)
                    {
                        this.targetCommand.CanExecuteChanged += this.UpdateExecuteChanged;
                    }
                    // Raised after the swap, including when the new target is null, so listeners
                    // re-query CanExecute against the current target.
                    this.OnCanExecuteChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Determines the command can execute
        /// </summary>
        public bool CanExecute(object parameter)
        {
            // With no target, the command reports itself disabled.
            if (this.targetCommand == null)
            {
                return false;
            }
            return this.targetCommand.CanExecute(parameter);
        }


        #region ICommand Members

        public event EventHandler CanExecuteChanged
        {
            add { this.canExecuteChanged += value; }
            remove { this.canExecuteChanged -= value; }
        }

        /// <summary>
        /// The backing event starts with an empty delegate, so it can be raised without a null
        /// check even with no subscribers.
        /// </summary>
        private void OnCanExecuteChanged(EventArgs args)
        {
            this.canExecuteChanged(this, args);
        }


        #endregion

        #region ICommand Members

        public void Execute(object parameter)
        {
            // With no target this throws. Callers that check CanExecute first never get here,
            // because it returns false.
            this.targetCommand.Execute(parameter);
        }

        #endregion

        /// <summary>
        /// watches to see if the target command has updated, if so then 
        /// update this command
        /// </summary>
        private void UpdateExecuteChanged(object sender, EventArgs args)
        {
            // The target's sender is dropped, so subscribers always see this relay as the source.
            this.OnCanExecuteChanged(EventArgs.Empty);
        }

    }
}
