using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using MitaLor.SpectrumPC.Infrastructure.MVVM;
using Microsoft.Practices.Prism.Commands;
using CommonServiceLocator;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using Microsoft.Practices.Prism;
using VALRADOR.Expression;

namespace MitaLor.SpectrumPC.Infrastructure.Views
{
    /// <summary>
    /// Base class for views hosted in docking windows.
    /// </summary>
    public abstract class DockingViewBase : UserControl, IActiveAware, IDockingView
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DockingViewBase"/> class.
        /// </summary>
        public DockingViewBase()
        {
            // The commands are created before any window is bound. Their can-execute checks still
            // need a window when they are queried.
            Float = new DelegateCommand(FloatCommand, CanFloat);
            Dock = new DelegateCommand(DockCommand, CanDock);
        }
        #endregion

        #region Interface Methods
        /// <summary>
        /// Activates the docking window.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <param name="item">The item.</param>
        public virtual void Open(DockingWindow window, object item)
        {
            // Does nothing until Initialize has bound a window. The command states are refreshed
            // because the window may have been floated or docked since they were last queried.
            if (DockingWindow != null)
            {
                DockingWindow.Activate();
                Dock.RaiseCanExecuteChanged();
                Float.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Initializes the specified window.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <param name="item">The item.</param>
        public void Initialize(DockingWindow window, object item)
        {
            DockingWindow = window;
            // Title and Closable may have been set before a window existed, when the change
            // callbacks did nothing, so their current values are copied over here.
            DockingWindow.Title = this.Title;
            DockingWindow.CanClose = Closable;
            // Drops are allowed so that drag events reach this view. OnDragEnter and OnDragOver
            // then refuse every effect.
            DockingWindow.AllowDrop = true;

            if (DockingWindow is DocumentWindow)
            {
                (DockingWindow as DocumentWindow).CanEditTitle = canEditTitle;
            }

            DockingWindow.DockSite.WindowUnregistered += DockSite_WindowUnregistered;
            DockingWindow.TitleChanged += this.DockingWindow_TitleChanged;
            DockingWindow.DockSite.WindowOpened += DockSite_WindowOpened;
            DockingWindow.DockSite.WindowClosing += DockSite_WindowClosing;
            DockingWindow.DockSite.WindowClosed += DockSite_WindowClosed;
            DockingWindow.Drop += DockingWindow_Drop;
            DockingWindow.DragEnter += new DragEventHandler(DockingWindow_DragEnter);
            DockingWindow.DragOver += new DragEventHandler(DockingWindow_DragOver);
            DockingWindow.DragLeave += DockingWindow_DragLeave;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private bool canEditTitle;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DockingViewBase"/> can edit title.
        /// </summary>
        /// <value><c>true</c> if can edit title; otherwise, <c>false</c>.</value>
        public bool CanEditTitle
        {
            get { return canEditTitle; }
            set
            {
                canEditTitle = value;

                if (DockingWindow != null)
                {
                    if (DockingWindow is DocumentWindow)
                    {
                        (DockingWindow as DocumentWindow).CanEditTitle = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DockingViewBase" /> is closable.
        /// </summary>
        /// <value><c>true</c> if closable; otherwise, <c>false</c>.</value>
        public bool Closable
        {
            get { return (bool)this.GetValue(ClosableProperty); }
            set { this.SetValue(ClosableProperty, value); }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the docking window.
        /// </summary>
        /// <value>The docking window.</value>
        DockingWindow DockingWindow { get; set; }

        /// <summary>
        /// Gets the floating command.
        /// </summary>
        /// <value>The floating command.</value>
        public DelegateCommand Float { get; private set; }
        /// <summary>
        /// Gets the docking command.
        /// </summary>
        /// <value>The docking command.</value>
        public DelegateCommand Dock { get; private set; }
        #endregion

        #region IView Members
        public void AssignViewModel( object viewModel )
        {
            this.DataContext = viewModel;
        }

        public void ClearViewModel()
        {
            this.DataContext = null;
        }

        /// <summary>
        /// The empty delegate means PropertyChanged can be raised without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        #endregion

        #region Methods
        /// <summary>
        /// Called when the title changed.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnTitleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DockingViewBase dockingView = o as DockingViewBase;
            if (dockingView.DockingWindow != null)
            {
                // NewValue is never null here, because the validate callback on TitleProperty
                // rejects null.
                dockingView.DockingWindow.Title = e.NewValue.ToString();
            }
        }

        /// <summary>
        /// Called when the closable changed.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnClosableChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DockingViewBase dockingView = o as DockingViewBase;
            if (dockingView.DockingWindow != null)
            {
                dockingView.DockingWindow.CanClose = (bool)e.NewValue;
            }
        }
        #endregion

        #region IDockingWindowItemTypeProvider Members
        /// <summary>
        /// Gets the type of the dockable item from an item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The dockable item that is created as a result of calling the instance method, or null if the given item did not result in a valid item.</returns>
        public abstract DockingWindowItemType GetDockingWindowItemType(object item);
        #endregion

        #region Event Handlers

        void DockingWindow_Drop(object sender, DragEventArgs e)
        {
            OnDrop(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            // Refusing every effect and marking the event handled stops drops on the view itself
            // and on its window, since the window's drag handlers forward here.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }


        private void DockSite_WindowUnregistered(object sender, DockingWindowEventArgs e)
        {
            if (e.Window == DockingWindow)
            {
                DockSite dockSite = (DockSite)sender;
                // Detaches everything Initialize attached, once this view's window leaves the
                // site. Otherwise the DockSite's events keep this view reachable.
                dockSite.WindowUnregistered -= DockSite_WindowUnregistered;
                this.DockingWindow.TitleChanged -= this.DockingWindow_TitleChanged;
                dockSite.WindowOpened -= DockSite_WindowOpened;
                dockSite.WindowClosing -= DockSite_WindowClosing;
                dockSite.WindowClosed -= DockSite_WindowClosed;
                DockingWindow.Drop -= DockingWindow_Drop;
                // Removing a freshly created delegate works because delegates compare by target
                // and method, not by instance.
                DockingWindow.DragEnter -= new DragEventHandler(DockingWindow_DragEnter);
                DockingWindow.DragOver -= new DragEventHandler(DockingWindow_DragOver);
                DockingWindow.DragLeave -= DockingWindow_DragLeave;
            }
        }

        /// <summary>
        /// Docking window title changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ActiproSoftware.Windows.StringPropertyChangedRoutedEventArgs"/> instance containing the event data.</param>
        private void DockingWindow_TitleChanged(object sender, StringPropertyChangedRoutedEventArgs args)
        {
            // Carries a title edited in the window back to the view. Setting Title calls
            // OnTitleChanged, which writes the same string back to the window. The dependency
            // property skips its callback when the value is unchanged.
            Title = args.NewValue;
        }

        /// <summary>
        /// Raised when a window associated with a <see cref="T:ActiproSoftware.Windows.Controls.Docking.DockSite"/> is opened.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DockSite_WindowOpened(object sender, DockingWindowEventArgs e)
        {
            if (e.Window == DockingWindow)
            {
                OnOpened(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs after a window associated with a <see cref="T:ActiproSoftware.Windows.Controls.Docking.DockSite"/> is closing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DockSite_WindowClosing(object sender, DockingWindowEventArgs e)
        {
            // DockSite events fire for every window in the site, so only the window bound in
            // Initialize is handled here. The cancel flag is passed in and copied back, so a
            // cancel set earlier in the chain reaches OnClosing and its result reaches the dock
            // site.
            if (e.Window == DockingWindow)
            {
                CancelEventArgs ce = new CancelEventArgs(e.Cancel);
                OnClosing(ce);
                e.Cancel = ce.Cancel;
            }
        }

        /// <summary>
        /// Raised when a window associated with a <see cref="T:ActiproSoftware.Windows.Controls.Docking.DockSite"/> is closed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DockSite_WindowClosed(object sender, DockingWindowEventArgs e)
        {
            if (e.Window == DockingWindow)
            {
                OnClosed(EventArgs.Empty);
            }
        }

        private void DockingWindow_DragEnter(object sender, DragEventArgs e)
        {
            this.OnDragEnter(e);
        }

        void DockingWindow_DragOver(object sender, DragEventArgs e)
        {
            this.OnDragOver(e);
        }

        private void DockingWindow_DragLeave(object sender, DragEventArgs e)
        {
            this.OnDragLeave(e);
        }
        #endregion

        protected void RaisePropertyChanged<T>( Expression<Func<T>> propertyExpression )
        {
            RaisePropertyChanged( Microsoft.Practices.Prism.ViewModel.PropertySupport.ExtractPropertyName( propertyExpression ) );
        }

        protected virtual void RaisePropertyChanged( string propertyName )
        {
            PropertyChangedEventArgs args = new PropertyChangedEventArgs( propertyName );
            PropertyChanged( this, args );
        }

        #region Command Methods

        bool CanFloat()
        {
            // Nothing is offered before Initialize has assigned the window. Floating is offered only
            // from the tabbed or docked states.
            return DockingWindow != null && (DockingWindow.State == DockingWindowState.Tabbed || DockingWindow.State == DockingWindowState.Docked);
        }

        bool CanDock()
        {
            // Like CanFloat, this needs the window from Initialize. Docking is offered only while
            // the window floats.
            return DockingWindow != null && DockingWindow.State == DockingWindowState.Floating;
        }

        void FloatCommand()
        {
            DockingWindow.Float();
            DockingWindow.Activate();
        }

        void DockCommand()
        {
            // Dock is called through the concrete type, ToolWindow or DocumentWindow. Any other
            // window type is only activated.
            if (DockingWindow is ToolWindow)
            {
                (DockingWindow as ToolWindow).Dock();
            }
            else if (DockingWindow is DocumentWindow)
            {
                (DockingWindow as DocumentWindow).Dock();
            }
            DockingWindow.Activate();
        }
        #endregion


        #region Closable View Members
        public event EventHandler Opened;

        public event EventHandler Closed;

        public event CancelEventHandler Closing;

        protected virtual void OnOpened(EventArgs e)
        {
            EventHandler handler = Opened;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnClosing(CancelEventArgs e)
        {
            IRemovable removable = (this.DataContext as IRemovable);
            if (removable != null && !e.Cancel)
            {
                // A close cancelled earlier keeps its view model. Closing handlers run after it and
                // can still change the result.
                e.Cancel = !removable.Remove();
            }

            CancelEventHandler handler = Closing;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnClosed(EventArgs e)
        {
            EventHandler handler = Closed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void Close()
        {
            // A non-closable view ignores Close without any signal.
            if (Closable)
            {
                this.DockingWindow.Close();
            }
        }
        #endregion

        #region IActiveAware Members

        bool isActive;
        public bool IsActive {
            get { return isActive; }
            set {
                if ( value != isActive ) {
                    isActive = value;
                    RaisePropertyChanged( () => IsActive );
                    this.OnIsActiveChanged(EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler IsActiveChanged;

        protected virtual void OnIsActiveChanged(EventArgs args)
        {
            // set active window for the window menu
            IWindowMenu windowMenu = ServiceLocator.Current.GetInstance<IWindowMenu>();
            if (windowMenu != null)
            {
                if (isActive)
                {
                    // The window menu follows the active view. Deactivating any view clears the
                    // menu's active window, even if another view has already become active.
                    windowMenu.ActiveWindow = this;
                }
                else
                {
                    windowMenu.ActiveWindow = null;
                }
            }

            // signal our listeners
            EventHandler handler = IsActiveChanged;
            if(handler != null)
            {
                handler(this, args);
            }
        }
        #endregion

        #region Dependency Properties
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                "Title",
                typeof( string ),
                typeof( DockingViewBase ),
                new FrameworkPropertyMetadata( string.Empty, OnTitleChanged ),
                (x) => x != null );

        public static readonly DependencyProperty ClosableProperty =
            DependencyProperty.Register(
                "Closable",
                typeof( bool ),
                typeof( DockingViewBase ),
                new PropertyMetadata( false, OnClosableChanged ) );

        #endregion
    }
}
