using ActiproSoftware.Windows.Controls.Docking;

namespace ActiproSoftware.Windows.Prism.Regions {
	/// <summary>
	/// Defines methods used to initialize a <see cref="DockingWindow"/> created by a DockSite.
	/// </summary>
	public interface IDockingWindowInitializer {

		/// <summary>
		/// Performs custom initialization of the specified <see cref="DockingWindow"/> for the specified item, called after the <see cref="DockingWindow.ID"/> is set.
		/// </summary>
		/// <param name="dockingWindow">The <see cref="DockingWindow"/>.</param>
		/// <param name="item">The associated item.</param>
		void Initialize(DockingWindow dockingWindow, object item);

		/// <summary>
		/// Performs custom opening of the specified <see cref="DockingWindow"/> for the specified item.
		/// </summary>
		/// <param name="dockingWindow">The <see cref="DockingWindow"/>.</param>
		/// <param name="item">The associated item.</param>
		void Open(DockingWindow dockingWindow, object item);

	}

}
