using System;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;


namespace ActiproSoftware.Windows.Prism.Regions {
	/// <summary>
	/// An <see cref="DockingWindowInitializer"/> that configures a new <see cref="ToolWindow"/>.</summary>
	public class ToolWindowInitializer : DockingWindowInitializer {
		#region Fields

		/// <summary>
		/// Identifies the CanAutoHide dependency property.</summary>
		public static readonly DependencyProperty CanAutoHideProperty = DependencyProperty.Register(
			"CanAutoHide",
			typeof(bool?),
			typeof(ToolWindowInitializer),
			new FrameworkPropertyMetadata(null, null)
		);

		/// <summary>
		/// Identifies the CanBecomeDocument dependency property.</summary>
		public static readonly DependencyProperty CanBecomeDocumentProperty = DependencyProperty.Register(
			"CanBecomeDocument",
			typeof(bool?),
			typeof(ToolWindowInitializer),
			new FrameworkPropertyMetadata(null, null)
		);

		/// <summary>
		/// Identifies the IsInitiallyAutoHidden dependency property.</summary>
		public static readonly DependencyProperty IsInitiallyAutoHiddenProperty = DependencyProperty.Register(
			"IsInitiallyAutoHidden",
			typeof(bool),
			typeof(DockingWindowInitializer),
			new FrameworkPropertyMetadata(false, null)
		);

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns a <see cref="ToolWindow"/> from the specified dock site that has the given dock group name.</summary>
		/// <param name="dockSite">A <see cref="DockSite"/>.</param>
		/// <param name="dockGroup">The dock group name of the <see cref="ToolWindow"/>.</param>
		/// <returns>A <see cref="ToolWindow"/> or <see langword="null"/>.</returns>
		private static ToolWindow GetToolWindow(DockSite dockSite, string dockGroup) {
			// A null site or an empty group name gives null without scanning.
			if ((dockSite != null) && (!String.IsNullOrEmpty(dockGroup))) {
				foreach (ToolWindow window in dockSite.ToolWindows) {
					// Only open windows whose IsContainerForItem is true are considered.
					if ((window.IsContainerForItem) && (window.IsOpen)) {
						// The initializer is looked up on the window's DataContext first, then on
						// the window itself. The first match in ToolWindows order wins.
						ToolWindowInitializer initializer = DockSiteRegionAdapter.GetDockingWindowInitializer(window.DataContext ?? window) as ToolWindowInitializer;
						if ((initializer != null) && (initializer.DefaultDockGroup == dockGroup))
							return window;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Opens the specified <see cref="ToolWindow"/>.</summary>
		/// <param name="toolWindow">The <see cref="ToolWindow"/> to open.</param>
		private void OpenToolWindow(ToolWindow toolWindow) {
			// A null window, or one with no DockSite, is left unopened.
			if (toolWindow == null)
				return;

			DockSite dockSite = toolWindow.DockSite;
			if (dockSite == null)
				return;

			// Open as docked tool window
			string defaultDockGroup = this.DefaultDockGroup;
			// First step: join an open window of the same DefaultDockGroup as a tab. The window
			// itself is excluded so it cannot dock into itself. For example, if another open
			// window shares the group, the new window becomes its tab even when
			// DefaultDockDirection is set.
			if (!String.IsNullOrEmpty(defaultDockGroup)) {
				ToolWindow dockGroupToolWindow = GetToolWindow(dockSite, defaultDockGroup);
				if ((dockGroupToolWindow != null) && (dockGroupToolWindow != toolWindow)) {
					toolWindow.Dock(dockGroupToolWindow, Direction.Content);
					return;
				}
			}

			// Open as docked tool window that is new to the site or auto-hidden if defaultDockDirection is specified
			Dock? defaultDockDirection = this.DefaultDockDirection;
			// Second step, taken only when a direction is given: dock beside the window of
			// DefaultDockRelativeGroup on that side. If there is no such window, auto-hide or dock
			// at that edge of the site.
			if (defaultDockDirection != null) {
				string defaultDockRelativeGroup = this.DefaultDockRelativeGroup;
				if (!String.IsNullOrEmpty(defaultDockRelativeGroup)) {
					ToolWindow relativeToolWindow = GetToolWindow(dockSite, defaultDockRelativeGroup);
					if ((relativeToolWindow != null) && (relativeToolWindow != toolWindow)) {
						toolWindow.Dock(relativeToolWindow, defaultDockDirection.Value);
						return;
					}
				}

				// Auto-hiding also requires CanAutoHideResolved. A window that may not auto-hide
				// is docked instead.
				if ((this.IsInitiallyAutoHidden) && (toolWindow.CanAutoHideResolved))
					toolWindow.AutoHide(defaultDockDirection.Value);
				else
					toolWindow.Dock(dockSite, defaultDockDirection.Value);
				return;
			}

			// Open as floating or auto-hidden tool window
			if ((this.IsInitiallyAutoHidden) && (toolWindow.CanAutoHideResolved))
				toolWindow.AutoHide();
			else
				toolWindow.Float();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether the context menu may include a Auto Hide command.</summary>
		public bool? CanAutoHide {
			get {
				return (bool?)this.GetValue(ToolWindowInitializer.CanAutoHideProperty);
			}
			set {
				this.SetValue(ToolWindowInitializer.CanAutoHideProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the context menu may include a Document command.</summary>
		public bool? CanBecomeDocument {
			get {
				return (bool?)this.GetValue(ToolWindowInitializer.CanBecomeDocumentProperty);
			}
			set {
				this.SetValue(ToolWindowInitializer.CanBecomeDocumentProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="ToolWindow"/> is initially auto-hidden.</summary>
		public bool IsInitiallyAutoHidden {
			// Unlike CanAutoHide, this value is not bound to the window in Initialize. It only
			// steers OpenToolWindow.
			get {
				return (bool)this.GetValue(ToolWindowInitializer.IsInitiallyAutoHiddenProperty); 
			}
			set {
				this.SetValue(ToolWindowInitializer.IsInitiallyAutoHiddenProperty, value);
			}
		}

		#endregion

		#region Freezable overrides

		/// <summary>
		/// Must return this type so that Freezable clones keep the tool window settings.
		/// </summary>
		protected override Freezable CreateInstanceCore() {
			return new ToolWindowInitializer();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Determines what type of item should be associated with the item by <see cref="DockSiteRegionAdapter"/>.</summary>
		/// <param name="item">The item.</param>
		/// <returns>A <see cref="DockingWindowItemType"/>.</returns>
		public override DockingWindowItemType GetDockingWindowItemType(object item) {
			// The result is fixed whatever the item is, so views given this initializer are placed
			// with the tools.
			return DockingWindowItemType.Tool;
		}

		/// <summary>
		/// Initializes the specified <see cref="DockingWindow"/>.</summary>
		/// <param name="dockingWindow">The <see cref="DockingWindow"/> to be initialized.</param>
		/// <param name="item">The item for which the window exists.</param>
		public override void Initialize(DockingWindow dockingWindow, object item) {
			base.Initialize(dockingWindow, item);

			// A window that is not a ToolWindow gets only the base setup.
			ToolWindow toolWindow = dockingWindow as ToolWindow;
			if (toolWindow != null) {
				this.BindProperty(
					ToolWindowInitializer.CanAutoHideProperty,
					toolWindow,
					ToolWindow.CanAutoHideProperty
				);
				this.BindProperty(
					ToolWindowInitializer.CanBecomeDocumentProperty,
					toolWindow,
					ToolWindow.CanBecomeDocumentProperty
				);
			}
		}

		/// <summary>
		/// Opens the specified <see cref="DockingWindow"/>.</summary>
		/// <param name="dockingWindow">The <see cref="DockingWindow"/> to open.</param>
		/// <param name="item">This <c>null</c> parameter is not used for tool windows.</param>
		/// <remarks>
		/// <para>This method follows the order of logic established by the <strong>Tool Windows</strong> guide.</para>
		/// <para>Override this method to modify the behavior.</para>
		/// </remarks>
		public override void Open(DockingWindow dockingWindow, object item) {
			// Tool windows follow the steps in OpenToolWindow, and any other window falls back to
			// the base behavior.
			ToolWindow toolWindow = dockingWindow as ToolWindow;
			if (toolWindow != null)
				this.OpenToolWindow(toolWindow);
			else
				base.Open(dockingWindow, item);
		}

		#endregion
	}
}
