/*
 * Docking view that treats every item as a document, where opening only activates the given window
 * if it is non-null.
 */
using ActiproSoftware.Windows.Controls.Docking;

namespace MitaLor.SpectrumPC.Infrastructure.Views
{
	public class DocumentView : DockingViewBase
	{
		public override DockingWindowItemType GetDockingWindowItemType(object item)
		{
			return DockingWindowItemType.Document;
		}

		public override void Open(DockingWindow window, object item)
		{
			if (window != null) {
				window.Activate();
			}
		}
	}
}
