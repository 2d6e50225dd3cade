namespace ActiproSoftware.Products.Docking.Interop.Prism {

	/// <summary>
	/// The messages of the DockSite region, by name.
	/// </summary>
	public static class SR {

		/// <summary>
		/// Gets the message for the specified name; ExRegionViewNameAlreadyExists takes the view name as {0}.
		/// </summary>
		public static string GetString(SRName name) {
			switch (name) {
				case SRName.ExDockSiteHasDocumentItemsSource:
					return "The DockSite already has a DocumentItemsSource, so it cannot host a region.";
				case SRName.ExDockSiteHasToolItemsSource:
					return "The DockSite already has a ToolItemsSource, so it cannot host a region.";
				case SRName.ExRegionNameCannotBeChanged:
					return "The region name cannot be changed once it is set.";
				case SRName.ExRegionViewAlreadyExists:
					return "The view is already in the region.";
				case SRName.ExRegionViewNameAlreadyExists:
					return "A view named '{0}' is already in the region.";
				case SRName.ExRegionViewNotFound:
					return "The view is not in the region.";
				default:
					return "The string cannot be null or empty.";
			}
		}

	}

}
