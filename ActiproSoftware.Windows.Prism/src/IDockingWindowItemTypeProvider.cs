using ActiproSoftware.Windows.Controls.Docking;

namespace ActiproSoftware.Windows.Prism.Regions {
	/// <summary>
	/// Defines methods used to determine the <see cref="DockingWindowItemType"/> an item represents.
	/// </summary>
	public interface IDockingWindowItemTypeProvider {

		/// <summary>
		/// Returns the <see cref="DockingWindowItemType"/> the specified item represents.
		/// </summary>
		/// <param name="item">The item to evaluate.</param>
		DockingWindowItemType GetDockingWindowItemType(object item);

	}

}
