// Stand-in for the Actipro WPF Docking library: a DockSite that shows a window for each item of
// its DocumentItemsSource and ToolItemsSource as a tab of its TabbedMdiHost, and raises the
// window events the program handles. Floating, docking and auto-hide only change a window's state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Windows;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]

namespace ActiproSoftware.Windows.Controls.Docking
{
    public enum DockingWindowItemType { Document, Tool }

    public enum DockingWindowState { Docked, Tabbed, Floating }

    public enum Direction { Content, Left }

    public class DockingWindowEventArgs : EventArgs
    {
        public DockingWindowEventArgs(DockingWindow window)
        {
            Window = window;
        }

        public DockingWindow Window { get; private set; }

        public bool Cancel { get; set; }
    }

    public class DockingWindowContextMenuEventArgs : DockingWindowEventArgs
    {
        public DockingWindowContextMenuEventArgs(DockingWindow window, ContextMenu contextMenu)
            : base(window)
        {
            ContextMenu = contextMenu;
        }

        public ContextMenu ContextMenu { get; private set; }
    }

    /// <summary>Holds the TabbedMdiHost where documents are shown.</summary>
    public class Workspace : ContentControl
    {
    }

    /// <summary>Shows the open windows as tabs.</summary>
    public class TabbedMdiHost : TabControl
    {
    }

    public abstract class DockingWindow : ContentControl
    {
        private string title;

        protected DockingWindow(DockingWindowState state)
        {
            State = state;
            CanClose = true;
        }

        public event EventHandler<StringPropertyChangedRoutedEventArgs> TitleChanged;

        public string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    string old = title;
                    title = value;
                    TitleChanged?.Invoke(this, new StringPropertyChangedRoutedEventArgs(old, value));
                }
            }
        }

        public bool CanClose { get; set; }

        public DockSite DockSite { get; internal set; }

        public DockingWindowState State { get; protected internal set; }

        public bool IsOpen { get; internal set; }

        /// <summary>True when the dock site made the window for an item of its items sources.</summary>
        public bool IsContainerForItem { get; internal set; }

        /// <summary>Opens the window if it is closed and makes it the active one.</summary>
        public void Activate()
        {
            DockSite.Activate(this);
        }

        /// <summary>
        /// In this stub Float only sets State and the window's tab stays in the TabbedMdiHost,
        /// whereas Actipro moves the window into a floating window.
        /// </summary>
        public void Float()
        {
            State = DockingWindowState.Floating;
        }

        /// <summary>Closes the window, unless CanClose is false or a WindowClosing handler cancels.</summary>
        public void Close()
        {
            DockSite.Close(this);
        }
    }

    public class DocumentWindow : DockingWindow
    {
        public static readonly DependencyProperty CanEditTitleProperty = DependencyProperty.Register("CanEditTitle", typeof(bool), typeof(DocumentWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(DocumentWindow));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(DocumentWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty ReadOnlyContextImageSourceProperty = DependencyProperty.Register("ReadOnlyContextImageSource", typeof(ImageSource), typeof(DocumentWindow));

        public DocumentWindow()
            : base(DockingWindowState.Tabbed)
        {
        }

        public bool CanEditTitle
        {
            get { return (bool)GetValue(CanEditTitleProperty); }
            set { SetValue(CanEditTitleProperty, value); }
        }

        public void Dock()
        {
            State = DockingWindowState.Tabbed;
        }
    }

    public class ToolWindow : DockingWindow
    {
        public static readonly DependencyProperty CanAutoHideProperty = DependencyProperty.Register("CanAutoHide", typeof(bool?), typeof(ToolWindow));
        public static readonly DependencyProperty CanBecomeDocumentProperty = DependencyProperty.Register("CanBecomeDocument", typeof(bool?), typeof(ToolWindow));

        public ToolWindow()
            : base(DockingWindowState.Docked)
        {
        }

        public bool CanAutoHideResolved
        {
            get { return (bool?)GetValue(CanAutoHideProperty) ?? true; }
        }

        public void Dock()
        {
            State = DockingWindowState.Docked;
            DockSite.Activate(this);
        }

        /// <summary>
        /// This overload and the next three ignore the target and the direction and just dock and
        /// activate the window as Dock() does. Actipro docks it beside the target on that side.
        /// </summary>
        public void Dock(ToolWindow target, Direction direction)
        {
            Dock();
        }

        public void Dock(DockSite target, Direction direction)
        {
            Dock();
        }

        public void Dock(ToolWindow target, System.Windows.Controls.Dock direction)
        {
            Dock();
        }

        public void Dock(DockSite target, System.Windows.Controls.Dock direction)
        {
            Dock();
        }

        /// <summary>
        /// The side is ignored and the window is only docked and activated, not auto-hidden on that
        /// side as Actipro would do.
        /// </summary>
        public void AutoHide(System.Windows.Controls.Dock side)
        {
            Dock();
        }

        /// <summary>
        /// This stub docks and activates the window instead of auto-hiding it as Actipro does.
        /// </summary>
        public void AutoHide()
        {
            Dock();
        }
    }

    /// <summary>
    /// Makes a window for each item of DocumentItemsSource (a DocumentWindow) and ToolItemsSource
    /// (a ToolWindow), raises WindowRegistered, and opens it unless a handler already did. A window
    /// whose item leaves its source is closed and unregistered. Open windows are tabs of the
    /// TabbedMdiHost in the Workspace content; selecting a tab activates its window.
    /// </summary>
    public class DockSite : ContentControl
    {
        public static readonly DependencyProperty DocumentItemsSourceProperty =
            DependencyProperty.Register("DocumentItemsSource", typeof(IEnumerable), typeof(DockSite), new PropertyMetadata(OnItemsSourceChanged));

        public static readonly DependencyProperty ToolItemsSourceProperty =
            DependencyProperty.Register("ToolItemsSource", typeof(IEnumerable), typeof(DockSite), new PropertyMetadata(OnItemsSourceChanged));

        private readonly List<DockingWindow> registered = new List<DockingWindow>();
        private readonly ObservableCollection<ToolWindow> toolWindows = new ObservableCollection<ToolWindow>();
        private readonly Dictionary<DockingWindow, TabItem> tabs = new Dictionary<DockingWindow, TabItem>();
        private DockingWindow activeWindow;

        public DockSite()
        {
            ToolWindows = new ReadOnlyObservableCollection<ToolWindow>(toolWindows);
        }

        public event EventHandler<DockingWindowContextMenuEventArgs> WindowContextMenu;
        public event EventHandler<DockingWindowEventArgs> WindowRegistered;
        public event EventHandler<DockingWindowEventArgs> WindowUnregistered;
        public event EventHandler<DockingWindowEventArgs> WindowOpened;
        public event EventHandler<DockingWindowEventArgs> WindowActivated;
        public event EventHandler<DockingWindowEventArgs> WindowClosing;
        public event EventHandler<DockingWindowEventArgs> WindowClosed;

        public IEnumerable DocumentItemsSource
        {
            get { return (IEnumerable)GetValue(DocumentItemsSourceProperty); }
            set { SetValue(DocumentItemsSourceProperty, value); }
        }

        public IEnumerable ToolItemsSource
        {
            get { return (IEnumerable)GetValue(ToolItemsSourceProperty); }
            set { SetValue(ToolItemsSourceProperty, value); }
        }

        /// <summary>The open tool windows.</summary>
        public ReadOnlyObservableCollection<ToolWindow> ToolWindows { get; private set; }

        private TabbedMdiHost Host
        {
            get
            {
                var workspace = Content as Workspace;
                return workspace == null ? null : workspace.Content as TabbedMdiHost;
            }
        }

        internal void Activate(DockingWindow window)
        {
            if (!window.IsOpen)
            {
                Open(window);
            }
            TabItem tab;
            if (tabs.TryGetValue(window, out tab))
            {
                tab.IsSelected = true;
            }
            if (activeWindow != window)
            {
                activeWindow = window;
                WindowActivated?.Invoke(this, new DockingWindowEventArgs(window));
            }
        }

        internal void Close(DockingWindow window)
        {
            if (!window.IsOpen || !window.CanClose)
            {
                return;
            }
            var args = new DockingWindowEventArgs(window);
            WindowClosing?.Invoke(this, args);
            if (!args.Cancel)
            {
                Hide(window);
                WindowClosed?.Invoke(this, new DockingWindowEventArgs(window));
            }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var site = (DockSite)d;
            var old = e.OldValue as INotifyCollectionChanged;
            if (old != null)
            {
                old.CollectionChanged -= site.OnItemsChanged;
            }
            var now = e.NewValue as INotifyCollectionChanged;
            if (now != null)
            {
                now.CollectionChanged += site.OnItemsChanged;
            }
            site.Synchronize();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Synchronize();
        }

        private void Synchronize()
        {
            var documents = (DocumentItemsSource ?? new object[0]).Cast<object>().ToList();
            var tools = (ToolItemsSource ?? new object[0]).Cast<object>().ToList();
            foreach (DockingWindow window in registered.ToArray())
            {
                bool isDocument = window is DocumentWindow;
                if (!(isDocument ? documents : tools).Contains(window.Content))
                {
                    Hide(window);
                    registered.Remove(window);
                    WindowUnregistered?.Invoke(this, new DockingWindowEventArgs(window));
                }
            }
            foreach (object item in documents.Where(x => !registered.Any(w => w is DocumentWindow && w.Content == x)))
            {
                Register(new DocumentWindow(), item);
            }
            foreach (object item in tools.Where(x => !registered.Any(w => w is ToolWindow && w.Content == x)))
            {
                Register(new ToolWindow(), item);
            }
        }

        private void Register(DockingWindow window, object item)
        {
            window.DockSite = this;
            window.IsContainerForItem = true;
            window.Content = item;
            window.DataContext = item;
            registered.Add(window);
            WindowRegistered?.Invoke(this, new DockingWindowEventArgs(window));
            if (!window.IsOpen && registered.Contains(window))
            {
                Activate(window);
            }
        }

        private void Open(DockingWindow window)
        {
            window.IsOpen = true;
            var toolWindow = window as ToolWindow;
            if (toolWindow != null)
            {
                toolWindows.Add(toolWindow);
            }
            TabbedMdiHost host = Host;
            if (host != null)
            {
                var tab = new TabItem { Header = window.Title, Content = window };
                window.TitleChanged += (s, e) => tab.Header = e.NewValue;
                tab.ContextMenuOpening += (s, e) => tab.ContextMenu = CreateContextMenu(window);
                // Replaced by a menu built, and handed to WindowContextMenu handlers, as it opens.
                tab.ContextMenu = new ContextMenu();
                tabs.Add(window, tab);
                host.SelectionChanged -= OnHostSelectionChanged;
                host.SelectionChanged += OnHostSelectionChanged;
                host.Items.Add(tab);
            }
            WindowOpened?.Invoke(this, new DockingWindowEventArgs(window));
        }

        private void Hide(DockingWindow window)
        {
            if (!window.IsOpen)
            {
                return;
            }
            window.IsOpen = false;
            var toolWindow = window as ToolWindow;
            if (toolWindow != null)
            {
                toolWindows.Remove(toolWindow);
            }
            TabItem tab;
            if (tabs.TryGetValue(window, out tab))
            {
                tabs.Remove(window);
                tab.Content = null;
                Host.Items.Remove(tab);
            }
            if (activeWindow == window)
            {
                activeWindow = null;
            }
        }

        private void OnHostSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tab = Host.SelectedItem as TabItem;
            var window = tab == null ? null : tab.Content as DockingWindow;
            if (window != null && e.OriginalSource == Host)
            {
                Activate(window);
            }
        }

        private ContextMenu CreateContextMenu(DockingWindow window)
        {
            var menu = new ContextMenu();
            var close = new MenuItem { Header = "Close", IsEnabled = window.CanClose };
            close.Click += (s, e) => window.Close();
            var floating = new MenuItem { Header = "Float" };
            floating.Click += (s, e) => window.Float();
            menu.Items.Add(close);
            menu.Items.Add(floating);
            var dock = new MenuItem { Header = "Dock" };
            dock.Click += (s, e) => window.State = window is ToolWindow ? DockingWindowState.Docked : DockingWindowState.Tabbed;
            menu.Items.Add(dock);
            WindowContextMenu?.Invoke(this, new DockingWindowContextMenuEventArgs(window, menu));
            return menu;
        }
    }
}
