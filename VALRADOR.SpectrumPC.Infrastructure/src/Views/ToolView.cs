/*
 * Docking view that treats every item as a tool window.
 */
using System;
using ActiproSoftware.Windows.Controls.Docking;

namespace MitaLor.SpectrumPC.Infrastructure.Views
{
	public class ToolView : DockingViewBase
	{
		public override DockingWindowItemType GetDockingWindowItemType(object item)
		{
			return DockingWindowItemType.Tool;
		}

		public override void Open(DockingWindow window, object item)
		{
			var dockSite = window.DockSite;
			var toolWindow = window as ToolWindow;
			// An already docked tool window is activated; otherwise it docks into the content area
			// of the first existing tool window, or to the left when the site has none.
			if (dockSite != null && toolWindow != null) {
				if (dockSite.ToolWindows.Contains(toolWindow)) {
					toolWindow.Activate();
				}
				else if (dockSite.ToolWindows.Count > 0) {
					toolWindow.Dock(dockSite.ToolWindows[0], Direction.Content);
				}
				else {
					toolWindow.Dock(dockSite, Direction.Left);
				}
			}
		}
	}
}
