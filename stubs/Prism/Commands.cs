// Stand-in for Prism 4: IActiveAware, DelegateCommand and CompositeCommand.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Microsoft.Practices.Prism
{
    /// <summary>An object that knows whether it is the active one, as a region or a composite command sees it.</summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>A command that calls its delegates; CanExecuteChanged is raised by RaiseCanExecuteChanged.</summary>
    public class DelegateCommand : ICommand, IActiveAware
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;
        private bool isActive;

        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            // The delegates are not checked for null here, and a null canExecute means the command
            // can always execute; Prism 4's DelegateCommand throws ArgumentNullException for
            // either null delegate.
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    IsActiveChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool CanExecute()
        {
            return canExecute == null || canExecute();
        }

        public void Execute()
        {
            execute();
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }

        void ICommand.Execute(object parameter)
        {
            Execute();
        }
    }

    /// <summary>A command that calls its delegates with the command parameter, cast to T.</summary>
    public class DelegateCommand<T> : ICommand
    {
        /// <summary>
        /// This generic command does not implement IActiveAware, unlike Prism 4's, so a
        /// CompositeCommand that monitors activity always counts it as taking part.
        /// </summary>
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(T parameter)
        {
            execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute((T)parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute((T)parameter);
        }
    }

    /// <summary>
    /// A command over registered commands: it can execute when every taking part can, and runs them
    /// all. When it monitors activity, only registered commands that are IActiveAware and active
    /// take part.
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> commands = new List<ICommand>();
        private readonly bool monitorCommandActivity;

        public CompositeCommand()
            : this(false)
        {
        }

        public CompositeCommand(bool monitorCommandActivity)
        {
            this.monitorCommandActivity = monitorCommandActivity;
        }

        public event EventHandler CanExecuteChanged;

        public void RegisterCommand(ICommand command)
        {
            lock (commands)
            {
                // In this stub, registering the same command twice is silently ignored, where
                // Prism 4's CompositeCommand throws InvalidOperationException. Registering the
                // composite in itself is not refused either, though Prism 4 throws
                // ArgumentException for that.
                if (commands.Contains(command))
                {
                    return;
                }
                commands.Add(command);
            }
            command.CanExecuteChanged += OnChildChanged;
            var activeAware = command as IActiveAware;
            if (monitorCommandActivity && activeAware != null)
            {
                activeAware.IsActiveChanged += OnChildChanged;
            }
            OnChildChanged(this, EventArgs.Empty);
        }

        public void UnregisterCommand(ICommand command)
        {
            bool removed;
            lock (commands)
            {
                removed = commands.Remove(command);
            }
            if (!removed)
            {
                return;
            }
            command.CanExecuteChanged -= OnChildChanged;
            var activeAware = command as IActiveAware;
            if (activeAware != null)
            {
                activeAware.IsActiveChanged -= OnChildChanged;
            }
            OnChildChanged(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            ICommand[] taking = TakingPart();
            return taking.Length > 0 && taking.All(x => x.CanExecute(parameter));
        }

        public void Execute(object parameter)
        {
            foreach (ICommand command in TakingPart())
            {
                command.Execute(parameter);
            }
        }

        private ICommand[] TakingPart()
        {
            lock (commands)
            {
                return commands.Where(x => !monitorCommandActivity || !(x is IActiveAware) || ((IActiveAware)x).IsActive).ToArray();
            }
        }

        private void OnChildChanged(object sender, EventArgs e)
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
