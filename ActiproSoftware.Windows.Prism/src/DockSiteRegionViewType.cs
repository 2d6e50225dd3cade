namespace ActiproSoftware.Windows.Prism.Regions {
	/// <summary>
	/// Identifies the type of view to register with a region.
	/// </summary>
	internal enum DockSiteRegionViewType {

		/// <summary>
		/// Identifies documents.
		/// </summary>
		Document,

		/// <summary>
		/// Identifies tools.
		/// </summary>
		Tool,

		/// <summary>
		/// Indicates the view will be registered as a document or tool.
		/// </summary>
		Both,

	}

}
