using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using Microsoft.Practices.Prism.Regions.Behaviors;


namespace ActiproSoftware.Windows.Prism.Regions.Behaviors {

	/// <summary>
	/// Joins a region to its DockSite: a window the DockSite makes for a region view is set up and
	/// opened by the view's initializer; activating a window activates its view in the region and
	/// deactivates the others, and a view that becomes active has its window activated; a window closed or
	/// unregistered has its view removed from the region.
	/// </summary>
	public class DockSiteRegionBehavior : RegionBehavior, IHostAwareRegionBehavior {

		/// <summary>
		/// The key of this behavior in a region's behaviors.</summary>
		public static readonly string BehaviorKey = "DockSiteRegion";

		private readonly Dictionary<object, DockingWindow> windows = new Dictionary<object, DockingWindow>();
		private DockSite dockSite;
		private object[] activeViews = new object[0];

		public DependencyObject HostControl {
			get {
				return this.dockSite;
			}
			set {
				this.dockSite = (DockSite)value;
			}
		}

		protected override void OnAttach() {
			this.dockSite.WindowRegistered += this.OnWindowRegistered;
			this.dockSite.WindowActivated += this.OnWindowActivated;
			this.dockSite.WindowClosed += this.OnWindowClosedOrUnregistered;
			this.dockSite.WindowUnregistered += this.OnWindowClosedOrUnregistered;
			this.Region.ActiveViews.CollectionChanged += (s, e) => {
				// The views' collection raises a Reset, so the views that have just become active
				// are those missing from the last snapshot; only their windows are activated.
				object[] before = this.activeViews;
				this.activeViews = this.Region.ActiveViews.ToArray();
				foreach (object view in this.activeViews.Except(before)) {
					DockingWindow window;
					if (this.windows.TryGetValue(view, out window) && window.IsOpen)
						window.Activate();
				}
			};
		}

		private void OnWindowRegistered(object sender, DockingWindowEventArgs e) {
			object view = e.Window.Content;
			if (view == null || !this.Region.Views.Contains(view))
				return;
			this.windows[view] = e.Window;
			IDockingWindowInitializer initializer = DockSiteRegionAdapter.GetDockingWindowInitializer(view);
			if (initializer != null) {
				initializer.Initialize(e.Window, view);
				initializer.Open(e.Window, view);
			}
		}

		private void OnWindowActivated(object sender, DockingWindowEventArgs e) {
			object view = e.Window.Content;
			if (view == null || !this.Region.Views.Contains(view))
				return;
			foreach (object other in this.Region.ActiveViews.Where(x => x != view).ToArray())
				this.Region.Deactivate(other);
			this.Region.Activate(view);
		}

		private void OnWindowClosedOrUnregistered(object sender, DockingWindowEventArgs e) {
			object view = e.Window.Content;
			if (view == null)
				return;
			this.windows.Remove(view);
			if (this.Region.Views.Contains(view))
				this.Region.Remove(view);
		}

	}

}
