using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using MitaLor.SpectrumPC.Infrastructure.Events;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Themes;

namespace MitaLor.ZenroTo
{
	[Export]
	public partial class Shell : Window
	{
		/// <summary>
		/// Set only by HitTestCallback during the hit test that ClickedMainMenuOrToolBarItem
		/// starts, and read right after it.
		/// </summary>
		private bool _mainMenuOrToolBarClicked;

		public Shell()
		{
			InitializeComponent();

			// set default behavior for activation when menu items clicked
			// Native calls were disabling Main Menu. This adresses that behavior.
			HwndSource.DefaultAcquireHwndFocusInMenuMode = false;
			System.Windows.Input.Keyboard.DefaultRestoreFocusMode = System.Windows.Input.RestoreFocusMode.None;

			// RenderCapability.Tier keeps the rendering tier in its high word, so shifting by 16
			// gives 0, 1 or 2. Only 2 means full hardware acceleration.
			int tierBits = RenderCapability.Tier >> 16;
			// No support for pixel shaders 
			bool osSupportsPixelShaders = Environment.OSVersion.Version.Major >= 6;
			// For tiers below 2, or an OS major version below 6, the low-end dictionary is merged
			// into the application resources, so its styles apply across the whole app.
			if(tierBits < 2 || !osSupportsPixelShaders){
				ResourceDictionary dictionary = new ResourceDictionary();
				dictionary.Source = new Uri("pack://application:,,,/VALRADOR.SpectrumPC.Infrastructure;Component/Resources/LowEndSystems.xaml");
				System.Windows.Application.Current.Resources.MergedDictionaries.Add(dictionary);
			}
			// The Office catalog is registered before a theme from it is chosen below.
			ActiproSoftware.Windows.Themes.ThemeCatalogRegistrarBase<ActiproSoftware.Windows.Themes.ThemesOfficeThemeCatalog>.Register();
			ActiproSoftware.Windows.Themes.ThemeManager.AreNativeThemesEnabled = true;
			ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme = ActiproSoftware.Windows.Themes.ThemeName.LunaBlue.ToString();

			dockSite.WindowContextMenu += DockSiteOnWindowContextMenu;
		}

		/// <summary>
		/// Removes the "Dock" and "Float" entries from docking window context menus. Matching is on
		/// the exact header string, so a header with different text stays.
		/// </summary>
		private void DockSiteOnWindowContextMenu(object sender, DockingWindowContextMenuEventArgs args)
		{
			List<object> itemsToRemove = new List<object>();
			ContextMenu contextMenu = args.ContextMenu;
			ItemCollection items = contextMenu.Items;
			foreach (object item in items)
			{
				MenuItem menuItem = item as MenuItem;
				if (menuItem == null) continue;
				String header = menuItem.Header as String;
				if (header == "Dock" || header == "Float")
				{
					itemsToRemove.Add(item);
				}
			}
			// Items are removed in a second pass because changing the ItemCollection inside the
			// foreach above would throw.
			foreach (object item in itemsToRemove)
			{
				items.Remove(item);
			}
		}

		// Raised when any element of the menu receives focus
		private void MenuRegionPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Steal the focus back if the PC app did not already currently have it
			// This prevents the flicker that occurs when the IED app opens a new window
			var currentApplicationWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);

			// The menu is refused focus when another window of this app is active, or when none is
			// and SingleOrDefault returns null.
			if (currentApplicationWindow != this)
			{
				e.Handled = true;
			}
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			// The HwndSource exists only from this point, which is why the hook is added here and
			// not in the constructor.
			base.OnSourceInitialized(e); // required

			// subclass the main window to filter the WM_MOUSEACTIVATE message
			HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
			hwndSource.AddHook(new HwndSourceHook(FilterMessage));
		}

		private IntPtr FilterMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			switch (msg)
			{
				case 0x21: // WM_MOUSEACTIVATE
								// Cancel activation if the user has clicked a main menu item or a tool bar item. 
					if (ClickedMainMenuOrToolBarItem())
					{
						handled = true;
						return new IntPtr(3); // MA_NOACTIVATE
					}
					break;
				default:
					break;
			}

			// Every other message, and any click away from the menu or toolbar, goes on to normal
			// processing.
			return IntPtr.Zero;
		}
		/// <summary>
		/// Determines if the mouse is over the main menu or toolbar 
		/// </summary>
		/// <returns></returns>
		private bool ClickedMainMenuOrToolBarItem()
		{
			// Reset before each hit test so a result from an earlier click cannot carry over.
			_mainMenuOrToolBarClicked = false;

			//mouse position in relation to this shell 
			var pos = Mouse.GetPosition(this);

			VisualTreeHelper.HitTest(this, null,
													 new HitTestResultCallback(HitTestCallback),
													 new PointHitTestParameters(pos));

			return _mainMenuOrToolBarClicked;
		}

		/// <summary>
		/// Stops at the first hit inside a main Menu or any ToolBar. Other hits let the walk
		/// continue.
		/// </summary>
		private HitTestResultBehavior HitTestCallback(HitTestResult result)
		{
			DependencyObject o = result.VisualHit;

			//most right clicks in the main menu are from a menu (so check for that first)
			//assumption that there won't be 2 menus embedded in each other 
			var menu = GetVisualParent<Menu>(o);
			if (menu != null && menu.IsMainMenu)
			{
				_mainMenuOrToolBarClicked = true;
				return HitTestResultBehavior.Stop;
			}

			var toolBar = GetVisualParent<ToolBar>(o);
			if (toolBar != null)
			{
				_mainMenuOrToolBarClicked = true;
				return HitTestResultBehavior.Stop;
			}
			return HitTestResultBehavior.Continue;
		}

		/// <summary>
		/// Checks childObject itself first, then its visual ancestors. Returns null if childObject
		/// is not a DependencyObject or no match is found.
		/// </summary>
		public T GetVisualParent<T>(object childObject) where T : Visual
		{
			DependencyObject child = childObject as DependencyObject;
			while ((child != null) && !(child is T))
				child = VisualTreeHelper.GetParent(child);
			return child as T;
		}

		private void Shell_OnClosing(object sender, CancelEventArgs e)
		{
			IEventAggregator aggregator = (IEventAggregator)ServiceLocator.Current.GetService(typeof(IEventAggregator));
			var cancelMsg = new ApplicationExitEventArgs();
			aggregator.GetEvent<ApplicationExitEvent>().Publish(cancelMsg);
			// Cancel is read after Publish returns, so only subscribers that run during Publish
			// can keep the window open.
			if (cancelMsg.Cancel)
			{
				e.Cancel = true;
			}
		}
	}
}
