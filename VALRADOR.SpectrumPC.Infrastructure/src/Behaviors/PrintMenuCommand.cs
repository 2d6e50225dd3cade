/*
 * Attaches to a docking view and ties the view's Command to the print command of the file menu
 * resolved through the service locator. Attaching copies the view's IsActive onto the command and
 * registers it. Each later IsActiveChanged of the view repeats the copy. Detaching unhooks that
 * handler and unregisters the command.
 */
using System;
using System.Windows;
using VALRADOR.Expression.Behaviors;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Infrastructure.Views;
using Microsoft.Practices.Prism.Commands;
using CommonServiceLocator;

namespace MitaLor.SpectrumPC.Infrastructure.Behaviors
{
    public class PrintMenuCommand : BehaviorBase<DockingViewBase>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(DelegateCommand), typeof(PrintMenuCommand),
                                        new PropertyMetadata(null, OnCommandChanged));

        public DelegateCommand Command
        {
            get { return (DelegateCommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Empty, so changing Command while attached neither registers the new value nor
        /// unregisters the old one. Only the value present at attach and at detach is used.
        /// </summary>
        private static void OnCommandChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }


        protected override void Initialize()
        {
            var fileMenu = ServiceLocator.Current.GetInstance<IFileMenu>();

            if (Command != null)
            {
                Command.IsActive = AssociatedObject.IsActive;
                fileMenu.PrintCommand.RegisterCommand(Command);
            }

            AssociatedObject.IsActiveChanged += AssociatedObject_IsActiveChanged;
        }

        void AssociatedObject_IsActiveChanged(object sender, EventArgs e)
        {
            if (Command != null)
            {
                Command.IsActive = AssociatedObject.IsActive;
            }
        }

        protected override void Uninitialize()
        {
            // The handler is removed before unregistering, so no activity change reaches the
            // command after it leaves the print menu.
            AssociatedObject.IsActiveChanged -= AssociatedObject_IsActiveChanged;
            var fileMenu = ServiceLocator.Current.GetInstance<IFileMenu>();

            if (Command != null)
            {
                fileMenu.PrintCommand.UnregisterCommand(Command);
            }
        }
    }
}
