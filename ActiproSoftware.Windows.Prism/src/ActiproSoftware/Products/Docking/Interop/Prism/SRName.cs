/*
 * Declares the enumeration whose members name the resource keys, all prefixed "Ex".
 */
using ActiproSoftware.Windows;

namespace ActiproSoftware.Products.Docking.Interop.Prism {
	/// <summary>
	/// Identifies names of resource keys.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
	public enum SRName {

		#region Resource Definitions

		/// <summary>
		/// Members take implicit values starting at zero in listed order, so inserting a key shifts
		/// the numeric value of every later key.
		/// </summary>
		ExDockSiteHasDocumentItemsSource,
		ExDockSiteHasToolItemsSource,
		ExRegionNameCannotBeChanged,
		ExRegionViewAlreadyExists,
		ExRegionViewNameAlreadyExists,
		ExRegionViewNotFound,
		ExStringCannotBeNullOrEmpty,

		#endregion

	}

}
