using System;
using System.Windows;
using System.Windows.Data;
using ActiproSoftware.Products.Docking.Interop.Prism;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Prism.Regions.Behaviors;
using Microsoft.Practices.Prism.Regions;


namespace ActiproSoftware.Windows.Prism.Regions {
	/// <summary>
	/// An <see cref="IRegionAdapter"/> that adapts a <see cref="DockSite"/> to a Prism <see cref="IRegion"/>.</summary>
	public class DockSiteRegionAdapter : RegionAdapterBase<DockSite> {
		#pragma warning disable 1591
		/// <summary>
		/// The public constructor, the one a container can call, always handles both documents and
		/// tools. Other view types can only be set through the private constructor.
		/// </summary>
		public DockSiteRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : this(regionBehaviorFactory, DockSiteRegionViewType.Both) {
		}
		#pragma warning restore 1591

		/// <summary>
		/// Initializes a new instance of the <see cref="DockSiteRegionAdapter"/> class.</summary>
		/// <param name="regionBehaviorFactory">The <see cref="IRegionBehaviorFactory"/>.</param>
		/// <param name="supportedViewType">Type of the used view we want to create.</param>
		private DockSiteRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory, DockSiteRegionViewType supportedViewType) : base(regionBehaviorFactory) {
			this.SupportedViewType = supportedViewType;
		}

		/// <summary>
		/// Gets the <see cref="DockingWindowItemType"/> to use for the specified item.</summary>
		/// <param name="item">The item.</param>
		/// <returns>A <see cref="DockingWindowItemType"/>.</returns>
		internal static DockingWindowItemType GetDockingWindowItemType(object item) {
			// The lookup order is: the window type itself, the item as a provider, the attached
			// Provider, an explicitly set ItemType, the attached initializer, then Document. The
			// first match wins.
			if (item is DocumentWindow)
				return DockingWindowItemType.Document;
			else if (item is ToolWindow)
				return DockingWindowItemType.Tool;

			IDockingWindowItemTypeProvider provider = item as IDockingWindowItemTypeProvider;
			if (provider != null)
				return provider.GetDockingWindowItemType(item);

			DependencyObject dependencyObject = item as DependencyObject;
			if (dependencyObject != null) {
				provider = DockingWindowItemTypeProvider.GetProvider(dependencyObject);
				if (provider != null)
					return provider.GetDockingWindowItemType(item);

				// ItemType reads Document when unset, so only a value that does not come from the
				// default counts. Without this check an attached initializer would never be
				// consulted.
				ValueSource source = DependencyPropertyHelper.GetValueSource(dependencyObject, DockingWindowItemTypeProvider.ItemTypeProperty);
				if (source.BaseValueSource != BaseValueSource.Default)
					return DockingWindowItemTypeProvider.GetItemType(dependencyObject);

				provider = DockingWindowInitializer.GetInitializer(dependencyObject) as IDockingWindowItemTypeProvider;
				if (provider != null)
					return provider.GetDockingWindowItemType(item);
			}

			// Plain objects, and views with nothing attached, become documents.
			return DockingWindowItemType.Document;
		}

		/// <summary>
		/// Gets the <see cref="IDockingWindowInitializer"/> to use for the specified item.</summary>
		/// <param name="view">The item.</param>
		/// <returns>A <see cref="IDockingWindowInitializer"/>.</returns>
		internal static IDockingWindowInitializer GetDockingWindowInitializer(object view) {
			// A view that is itself an initializer takes precedence over one attached to it. The
			// result is null when neither exists.
			IDockingWindowInitializer initializer = view as IDockingWindowInitializer;
			if (initializer == null) {
				DependencyObject dependencyObject = view as DependencyObject;
				if (dependencyObject != null) {
					initializer = DockingWindowInitializer.GetInitializer(dependencyObject);
				}
			}
			return initializer;
		}

		#region Properties

		/// <summary>
		/// Gets the type of the supported view.</summary>
		/// <value>The type of the supported view.</value>
		internal DockSiteRegionViewType SupportedViewType {
			get;
			private set;
		}

		#endregion
	
		#region Abstract Adapt Methods
		#pragma warning disable 1591

		/// <summary>
		/// Adapts the item for documents and tool windows.</summary>
		/// <param name="region">The region.</param>
		/// <param name="regionTarget">The region target.</param>
		protected override void Adapt(IRegion region, DockSite regionTarget) {
			// Check arguments
			if (region == null)
				throw new ArgumentNullException("region");
			if (regionTarget == null)
				throw new ArgumentNullException("regionTarget");

			// Check for existing binding
			if (SupportedViewType != DockSiteRegionViewType.Tool && (regionTarget.DocumentItemsSource != null || BindingOperations.GetBinding(regionTarget, DockSite.DocumentItemsSourceProperty) != null))
				throw new InvalidOperationException(SR.GetString(SRName.ExDockSiteHasDocumentItemsSource));
			// Both a set value and a binding are checked, since the assignment below would replace
			// either one. Only the side this adapter fills is checked, so a tool-only adapter
			// leaves any document source alone.
			if (SupportedViewType != DockSiteRegionViewType.Document && (regionTarget.ToolItemsSource != null || BindingOperations.GetBinding(regionTarget, DockSite.ToolItemsSourceProperty) != null))
				throw new InvalidOperationException(SR.GetString(SRName.ExDockSiteHasToolItemsSource));

			// Setup item bindings
			if (this.SupportedViewType == DockSiteRegionViewType.Document)
				regionTarget.DocumentItemsSource = region.Views;
			else if (this.SupportedViewType == DockSiteRegionViewType.Tool)
				regionTarget.ToolItemsSource = region.Views;
			else {
				// The predicate names the views to leave out, as ActiveViews does with inactive
				// items. Documents therefore receive only Document views and tools only Tool
				// views, so each view lands in exactly one list.
				regionTarget.DocumentItemsSource = new EnumerableView<object>(
					region.Views,
					delegate(object o) {
						return DockSiteRegionAdapter.GetDockingWindowItemType(o) != DockingWindowItemType.Document;
					}
				);
				regionTarget.ToolItemsSource = new EnumerableView<object>(
					region.Views,
					delegate(object o) {
						return DockSiteRegionAdapter.GetDockingWindowItemType(o) != DockingWindowItemType.Tool;
					}
				);
			}
		}

		#pragma warning restore 1591
		#endregion

		#region Overridden Methods

		/// <summary>
		/// Attaches default behaviors for the new <see cref="IRegion"/> instance.</summary>
		/// <param name="region">The region being targeted.</param>
		/// <param name="regionTarget">The dock site associated with the new <see cref="IRegion"/> instance.</param>
		protected override void AttachBehaviors(IRegion region, DockSite regionTarget) {
			if (region == null)
				throw new ArgumentNullException("region");

			// Added before the base call, so this behavior is in the collection ahead of anything
			// the base attaches.
			region.Behaviors.Add(DockSiteRegionBehavior.BehaviorKey, new DockSiteRegionBehavior() {
				HostControl = regionTarget
			});

			base.AttachBehaviors(region, regionTarget);
		}

		/// <summary>
		/// Creates a new instance of <see cref="IRegion"/>.</summary>
		/// <returns>The new <see cref="IRegion"/> instance.</returns>
		protected override IRegion CreateRegion() {
			// Returns the docking region so that views get its active-state tracking and deferred
			// removal.
			return new DockSiteRegion();
		}
		#pragma warning restore 1591
		#endregion
	}
}
