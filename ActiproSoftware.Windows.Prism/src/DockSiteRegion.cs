using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using ActiproSoftware.Products.Docking.Interop.Prism;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;


namespace ActiproSoftware.Windows.Prism.Regions {
	/// <summary>
	/// An region that is adapted for a <see cref="DockSite"/>.</summary>
	public sealed class DockSiteRegion : ObservableObjectBase, IRegion, INavigateAsync, INotifyPropertyChanged {
		#region Fields
		private IRegionNavigationService navigationService;
		private DockSiteRegionViewsCollection activeViews;
		private IRegionBehaviorCollection behaviors;
		private object context;
		/// <summary>
		/// True only while AddInternal is adding to ItemMetadataCollection. Remove calls made
		/// during that time are queued in removeItemsQueue instead of changing the collection.
		/// </summary>
		private bool isAddingItem;
		/// <summary>
		/// One backing list serves both Views and ActiveViews. Each entry pairs a view with its
		/// name and its active flag.
		/// </summary>
		private System.Collections.ObjectModel.ObservableCollection<ItemMetadata> itemMetadataCollection;
		private string name;
		private IRegionManager regionManager;
		/// <summary>
		/// Created on the first deferred removal and reset to null once drained, so null means
		/// nothing is pending.
		/// </summary>
		private List<ItemMetadata> removeItemsQueue;
		private Comparison<object> sortComparison;
		private DockSiteRegionViewsCollection views;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="DockSiteRegion"/> class.</summary>
		public DockSiteRegion() {
			// Starts with Prism's default ordering. SortComparison can replace it later.
			this.sortComparison = Region.DefaultSortComparison;
		}

		#region Methods

		/// <summary>
		/// Triggers a request for a navigation to the specified target URI.</summary>
		/// <param name="target">A URI to determine the content that should be displayed in the region. If <paramref name="target"/> starts with a slash ("/"), then it is interpreted as an absolute path (i.e., "/parent/child"); otherwise, is interpreted as a relative path (i.e., "child/grandchild").</param>
		/// <param name="navigationCallback">A callback to execute when the navigation request is completed.</param>
		public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback) {
			// The navigation service is resolved on first use; see NavigationService.
			this.NavigationService.RequestNavigate(target, navigationCallback);
		}

		#endregion

		#region IRegion Members

		/// <summary>
		/// Activates the specified view.</summary>
		/// <param name="view">The view to activate.</param>
		public void Activate(object view) {
			// Activating a view that is not in the region throws, while Deactivate ignores such a
			// view. A null view throws in both.
			ItemMetadata itemMetadata = this.GetItemMetadata(view, true);
			if (!itemMetadata.IsActive)
				itemMetadata.IsActive = true;
		}

		/// <summary>
		/// Gets the views that are active in the region. A view is
		/// considered active when <see cref="IRegion.Deactivate(object)"/> has
		/// not been called on it before a call to <see cref="IRegion.Activate(object)"/>. 
		/// <see cref="IRegion.Deactivate(object)"/> can be explicitly called, or called as a
		/// result of <see cref="IRegion.Remove(object)"/> being called or removing the view directly
		/// from the <see cref="IRegion.Views"/> collection.
		/// When the <see cref="DockSiteRegion"/> instance
		/// is cast to an <see cref="IViewsCollection"/>, this property returns
		/// a readonly filtered view of <see cref="IRegion.Views"/>.</summary>
		/// <returns>An <see cref="IViewsCollection"/> of the currently active views.</returns>
		public IViewsCollection ActiveViews {
			get {
				if (this.activeViews == null) {
					// The delegate returns true for items to hide, so inactive items are left out.
					// The collection is created once, and later sort changes are pushed into it by
					// SortComparison.
					this.activeViews = new DockSiteRegionViewsCollection(this.ItemMetadataCollection, delegate(ItemMetadata x) {
						return !x.IsActive;
					}) { 
						SortComparison = this.sortComparison 
					};
				}

				return this.activeViews;
			}
		}

		/// <summary>
		/// Adds a new view to the collection of views in the region using
		/// the region manager for the new isolation region or view discovery logic.
		/// If <paramref name="createRegionManagerScope"/> is <see langword="true"/>,
		/// The view is added to the collection of views in the region using
		/// a new, empty <see cref="IRegionManager"/> as the current region manager.
		/// Otherwise, the scoped region manager is used. If this <paramref name="view"/>
		/// explicitly registers a <see cref="IRegionManager"/> by using the
		/// <see cref="RegionManager.RegionManagerProperty"/> dependency property its value is used.
		/// The created <see cref="IRegionManager"/> is exposed as a DependencyProperty
		/// using the <see cref="RegionManager.RegionManagerProperty"/> attached property.
		/// Otherwise the new view is added to the collection of views in the region.
		/// <see cref="IRegion.Add(object, string, bool)"/> returns the scoped region manager responsible for
		/// the <see cref="IRegion"/>.</summary>
		/// <param name="view">The view to add to the collection of views in the region.</param>
		/// <returns>The <see cref="IRegionManager"/> that created this new view.</returns>
		public IRegionManager Add(object view) {
			return this.Add(view, null, false);
		}

		/// <summary>
		/// Adds a view to the region, using the region manager for the new isolation region or view discovery logic.
		/// The view is added to the collection of views in the region using a new, empty <see cref="IRegionManager"/>
		/// as the current region manager. The created <see cref="IRegionManager"/> is exposed as a DependencyProperty
		/// using the <see cref="RegionManager.RegionManagerProperty"/> attached property.
		/// <see cref="IRegion.Add(object, string, bool)"/> returns the scoped region manager responsible for
		/// the <see cref="IRegion"/>.</summary>
		/// <param name="view">The view to add to the collection of views in the region.</param>
		/// <param name="viewName">The name of the view.</param>
		/// <returns>The <see cref="IRegionManager"/> that was created by this region.</returns>
		public IRegionManager Add(object view, string viewName) {
			return this.Add(view, viewName, false);
		}

		/// <summary>
		/// Adds a new view to the collection of views in the region,
		/// and specifies whether this view should have a new scoped 
		/// region manager. When <paramref name="createRegionManagerScope"/> is
		/// <see langword="true"/>, the <paramref name="view"/> is added to
		/// the collection of views in the new region using a new, empty
		/// <see cref="IRegionManager"/> as the current region manager.
		/// This new <see cref="IRegionManager"/> is added to to the
		/// <see cref="RegionManager.RegionManagerProperty"/> dependency property of the <paramref name="view"/> being added.
		/// If this <paramref name="view"/> explicitly registers a 
		/// <see cref="IRegionManager"/> by using 
		/// the <see cref="RegionManager.RegionManagerProperty"/> dependency property its value is used.
		/// Otherwise, when the <paramref name="createRegionManagerScope"/> 
		/// parameter is <see langword="false"/>, the new view is added to the 
		/// collection of views in the region. <see cref="IRegion.Add(object, string, bool)"/> returns 
		/// the scoped region manager responsible for the <see cref="IRegion"/>.</summary>
		/// <param name="view">The View to add to the collection.</param>
		/// <param name="viewName">The name of the view.</param>
		/// <param name="createRegionManagerScope">Indicates whether to create a new scoped <see cref="IRegionManager"/> for the view being added.</param>
		/// <returns>The <see cref="IRegionManager"/> that was created by this region.</returns>
		public IRegionManager Add(object view, string viewName, bool createRegionManagerScope) {
			// With createRegionManagerScope the view gets a child of RegionManager, which must
			// then be non-null. Otherwise the view shares RegionManager itself, and that manager
			// is what gets returned.
			IRegionManager scopedRegionManager = createRegionManagerScope ? this.RegionManager.CreateRegionManager() : this.RegionManager;
			this.AddInternal(view, viewName, scopedRegionManager);
			return scopedRegionManager;
		}

		/// <summary>
		/// Gets the collection of behaviors that are associated with this 
		/// instance. You can add new behaviors to this collection to extend
		/// the support regions have for different controls and scenarios.</summary>
		public IRegionBehaviorCollection Behaviors {
			get {
				if (this.behaviors == null)
					this.behaviors = new RegionBehaviorCollection(this);
				return this.behaviors;
			}
		}

		/// <summary>
		/// Gets or sets the context for this region. Can be used to provide a
		/// object to child views in the region that telegraphs
		/// selection or some other state.</summary>
		public object Context {
			get {
				return this.context;
			}
			set {
				// Raises PropertyChanged only when the reference actually changes.
				if (this.context != value) {
					this.context = value;
					this.NotifyPropertyChanged("Context");
				}
			}
		}

		/// <summary>
		/// Deactivates the specified view.</summary>
		/// <param name="view">The view to deactivate.</param>
		public void Deactivate(object view) {
			ItemMetadata itemMetadata = this.GetItemMetadata(view, false);
			if (itemMetadata != null && itemMetadata.IsActive)
				itemMetadata.IsActive = false;
		}

		/// <summary>
		/// Gets the view with the specified name.</summary>
		/// <param name="viewName">Name of the view.</param>
		/// <returns>The view that is found, otherwise null.</returns>
		public object GetView(string viewName) {
			// Null or empty names are rejected rather than matched, since unnamed views store no
			// name.
			if (String.IsNullOrEmpty(viewName))
				throw new ArgumentException(SR.GetString(SRName.ExStringCannotBeNullOrEmpty), "viewName");

			// AddInternal keeps names unique within the region, so the first match is the only
			// one.
			ItemMetadata itemMetadata = this.ItemMetadataCollection.FirstOrDefault(x => x.Name == viewName);
			if (itemMetadata == null)
				return null;
			return itemMetadata.Item;
		}

		/// <summary>
		/// Gets or sets the name that uniquely identifies the region
		/// within a <see cref="IRegionManager"/>.
		/// The name can be set only once.</summary>
		public string Name {
			get {
				return this.name;
			}
			set {
				// Assigning the current name again is allowed and raises the notification again.
				// Any other change after the first assignment throws, even a change to null.
				if ((this.name != null) && (this.name != value))
					throw new InvalidOperationException(SR.GetString(SRName.ExRegionNameCannotBeChanged));
				if (String.IsNullOrEmpty(value))
					throw new ArgumentException(SR.GetString(SRName.ExStringCannotBeNullOrEmpty), "value");

				this.name = value;
				this.NotifyPropertyChanged("Name");
			}
		}

		/// <summary>
		/// Parent <see cref="IRegionManager"/> containing region behaviors
		/// from which new sub-regions get clones of the behaviors.</summary>
		public IRegionManager RegionManager {
			get {
				return this.regionManager;
			}
			set {
				if (this.regionManager != value) {
					this.regionManager = value;
					this.NotifyPropertyChanged("RegionManager");
				}
			}
		}

		/// <summary>
		/// Removes the specified view from the region.
		/// If the view is referenced as a <see cref="DependencyObject"/> and its <see cref="RegionManager.RegionManagerProperty"/> is set 
		/// to the region's <see cref="RegionManager"/>, this method clears the value of the <see cref="RegionManager.RegionManagerProperty"/> attached property.</summary>
		/// <param name="view">The view to remove. This can be a direct reference or a named view.</param>
		public void Remove(object view) {
			ItemMetadata itemMetadata = this.GetItemMetadata(view, false);
			if (itemMetadata != null) {
				// ObservableCollection refuses changes made from inside its own CollectionChanged
				// handlers when more than one handler listens. For that reason a removal during an
				// add is deferred, and AddInternal applies it once the add completes.
				if (this.isAddingItem) {
					if (this.removeItemsQueue == null)
						this.removeItemsQueue = new List<ItemMetadata>();
					this.removeItemsQueue.Add(itemMetadata);
				}
				else
					this.ItemMetadataCollection.Remove(itemMetadata);
			}

			// This runs even for a view that is not in the region. Only a manager equal to this
			// region's is cleared, so a child scope set by Add with createRegionManagerScope stays
			// on the view.
			DependencyObject dependencyObject = view as DependencyObject;
			if (dependencyObject != null && Microsoft.Practices.Prism.Regions.RegionManager.GetRegionManager(dependencyObject) == this.RegionManager)
				dependencyObject.ClearValue(Microsoft.Practices.Prism.Regions.RegionManager.RegionManagerProperty);
		}

		/// <summary>
		/// Gets or sets the <see cref="Comparison{T}"/> to use when sorting views.</summary>
		/// <value>The sort comparison.</value>
		public Comparison<object> SortComparison {
			get {
				return this.sortComparison;
			}
			set {
				if (this.sortComparison != value) {
					this.sortComparison = value;
					// Collections built later pick up the value when they are created, so only the
					// existing ones need updating here.
					if (this.activeViews != null)
						this.activeViews.SortComparison = this.sortComparison;
					if (this.views != null)
						this.views.SortComparison = this.sortComparison;
					this.NotifyPropertyChanged("SortComparison");
				}
			}
		}

		/// <summary>
		/// Gets the collection of all views that have been added to the region.
		/// To retrieve only the active views, cast the <see cref="DockSiteRegion"/>
		/// to a <see cref="IViewsCollection"/>.</summary>
		public IViewsCollection Views {
			get {
				if (this.views == null) {
					// A null filter keeps every item, active or not.
					this.views = new DockSiteRegionViewsCollection(this.ItemMetadataCollection, null) { 
						SortComparison = this.sortComparison 
					};
				}

				return this.views;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Adds a view to region.</summary>
		/// <param name="view">The view to add.</param>
		/// <param name="viewName">The name of the view.</param>
		/// <param name="scopedRegionManager">The <see cref="IRegionManager"/> for this view.</param>
		private void AddInternal(object view, string viewName, IRegionManager scopedRegionManager) {
			// Duplicates are found by reference. Adding the same view twice throws before anything
			// has changed.
			if (this.ItemMetadataCollection.Any(x => x.Item == view))
				throw new InvalidOperationException(SR.GetString(SRName.ExRegionViewAlreadyExists));

			ItemMetadata itemMetadata = new ItemMetadata(view);
			// Null or empty names are never checked for uniqueness, so any number of unnamed views
			// may coexist.
			if (!String.IsNullOrEmpty(viewName)) {
				if (this.ItemMetadataCollection.Any(x => x.Name == viewName))
					throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, SR.GetString(SRName.ExRegionViewNameAlreadyExists), viewName));
				itemMetadata.Name = viewName;
			}

			// The manager is attached before the item enters the collection, so handlers that
			// react to the add already see it.
			DependencyObject dependencyObject = view as DependencyObject;
			if (dependencyObject != null)
				Microsoft.Practices.Prism.Regions.RegionManager.SetRegionManager(dependencyObject, scopedRegionManager);

			try {
				this.isAddingItem = true;
				this.ItemMetadataCollection.Add(itemMetadata);
			}
			finally {
				// Runs even if the add throws, so the flag never stays set and queued removals are
				// still applied, after the add notification has finished.
				this.isAddingItem = false;
				if (removeItemsQueue != null) {
					foreach (ItemMetadata removedItem in this.removeItemsQueue)
						ItemMetadataCollection.Remove(removedItem);
					removeItemsQueue = null;
				}
			}
		}

		/// <summary>
		/// Gets the item meta data.</summary>
		/// <param name="view">The view.</param>
		/// <param name="throwIfMissing"><see langword="true"/> to throw an <see cref="ArgumentException"/> if the view is missing.</param>
		/// <returns>The matching <see cref="ItemMetadata"/>.</returns>
		/// <exception cref="ArgumentException">The view is missing.</exception>
		private ItemMetadata GetItemMetadata(object view, bool throwIfMissing) {
			if (view == null)
				throw new ArgumentNullException("view");

			// Matches by reference. A view not in the region gives null unless throwIfMissing is
			// true.
			ItemMetadata itemMetadata = ItemMetadataCollection.FirstOrDefault(x => x.Item == view);
			if (itemMetadata == null) {
				if (throwIfMissing)
					throw new ArgumentException(SR.GetString(SRName.ExRegionViewNotFound), "view");
			}
			return itemMetadata;
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Gets the item metadata collection.</summary>
		/// <value>The item metadata collection.</value>
		private System.Collections.ObjectModel.ObservableCollection<ItemMetadata> ItemMetadataCollection {
			get {
				// Created lazily and never replaced, so views and activeViews stay tied to this
				// one instance.
				if (this.itemMetadataCollection == null)
					this.itemMetadataCollection = new System.Collections.ObjectModel.ObservableCollection<ItemMetadata>();
				return this.itemMetadataCollection;
			}
		}

		#endregion

		#region INavigateAsync Members

		/// <summary>
		/// Retrieves the navigation service for this region.</summary>
		public IRegionNavigationService NavigationService {
			get {
				if (this.navigationService == null) {
					// Resolved through the Common Service Locator, which must be configured before
					// first use, and then pointed at this region. A service assigned through the
					// setter is used as it is.
					this.navigationService = ServiceLocator.Current.GetInstance<IRegionNavigationService>();
					this.navigationService.Region = this;
				}

				return this.navigationService;
			}
			set {
				this.navigationService = value;
			}
		}

		#endregion
	}
}
