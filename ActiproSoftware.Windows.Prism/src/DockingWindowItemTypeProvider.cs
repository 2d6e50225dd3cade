using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;


namespace ActiproSoftware.Windows.Prism.Regions {
	/// <summary>
	/// An <see cref="IDockingWindowItemTypeProvider"/> implementation that provides a dependency property.</summary>
	public class DockingWindowItemTypeProvider : Freezable, IDockingWindowItemTypeProvider {

		#region Fields

		/// <summary>
		/// Identifies the ItemType attached dependency property.</summary>
		public static readonly DependencyProperty ItemTypeProperty = DependencyProperty.RegisterAttached(
			"ItemType",
			typeof(DockingWindowItemType),
			typeof(DockingWindowItemTypeProvider),
			new FrameworkPropertyMetadata(DockingWindowItemType.Document, null)
		);

		/// <summary>
		/// Identifies the Provider attached dependency property.</summary>
		public static readonly DependencyProperty ProviderProperty = DependencyProperty.RegisterAttached(
			"Provider",
			typeof(IDockingWindowItemTypeProvider),
			typeof(DockingWindowItemTypeProvider),
			new FrameworkPropertyMetadata(null, null)
		);

		#endregion

		#region IDockingWindowItemTypeProvider Members

		/// <summary>
		/// The item is ignored, so every item that points at this provider gets the same ItemType.
		/// </summary>
		DockingWindowItemType IDockingWindowItemTypeProvider.GetDockingWindowItemType(object item) {
			return this.ItemType;
		}

		#endregion

		#region Freezable overrides

		/// <summary>
		/// Freezable calls this to create the blank instance that clones are copied into. It must
		/// return this type so clones keep ItemType.
		/// </summary>
		protected override Freezable CreateInstanceCore() {
			return new DockingWindowItemTypeProvider();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the type of the contained items.</summary>
		public DockingWindowItemType ItemType {
			get {
				// This is the same property that views set as an attached value. Here it is read
				// from the provider itself, and its default is Document.
				return (DockingWindowItemType)this.GetValue(DockingWindowItemTypeProvider.ItemTypeProperty);
			}
			set {
				this.SetValue(DockingWindowItemTypeProvider.ItemTypeProperty, value);
			}
		}

		#endregion

		#region ItemTypeProperty

		/// <summary>
		/// Gets the value of the ItemType attached dependency property.</summary>
		/// <returns>The property value.</returns>
		public static DockingWindowItemType GetItemType(DependencyObject obj) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			// An unset property reports the Document default. Callers that must tell an unset
			// value from Document check the value source first, as DockSiteRegionAdapter does.
			return (DockingWindowItemType)obj.GetValue(DockingWindowItemTypeProvider.ItemTypeProperty);
		}

		/// <summary>
		/// Sets the value of the ItemType attached dependency property.</summary>
		public static void SetItemType(DependencyObject obj, DockingWindowItemType value) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			obj.SetValue(DockingWindowItemTypeProvider.ItemTypeProperty, value);
		}

		#endregion

		#region ProviderProperty

		/// <summary>
		/// Gets the value of the Provider attached dependency property.</summary>
		/// <returns>The property value.</returns>
		public static IDockingWindowItemTypeProvider GetProvider(DependencyObject obj) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			// Null unless set. When it is null, DockSiteRegionAdapter moves on to its next lookup
			// step.
			return (IDockingWindowItemTypeProvider)obj.GetValue(DockingWindowItemTypeProvider.ProviderProperty);
		}

		/// <summary>
		/// Sets the value of the Provider attached dependency property.</summary>
		public static void SetProvider(DependencyObject obj, IDockingWindowItemTypeProvider value) {
			if (obj == null)
				throw new ArgumentNullException("obj");
			obj.SetValue(DockingWindowItemTypeProvider.ProviderProperty, value);
		}

		#endregion
	}
}
