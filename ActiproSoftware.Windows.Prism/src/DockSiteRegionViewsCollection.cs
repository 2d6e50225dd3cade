using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Regions;

namespace ActiproSoftware.Windows.Prism.Regions {
	/// <summary>
	/// Represents a view collection that supports filtered metadata.
	/// </summary>
	public class DockSiteRegionViewsCollection : IViewsCollection, INotifyCollectionChanged {

		private ObservableCollection<ItemMetadata> collection;
		private EnumerableView<ItemMetadata> enumerableView;
		private List<ItemMetadata> monitoredItems;
		private Comparison<object> sortComparison;

		/// <summary>
		/// Initializes a new instance of the <see cref="DockSiteRegionViewsCollection"/> class.
		/// </summary>
		public DockSiteRegionViewsCollection(ObservableCollection<ItemMetadata> collection, Predicate<ItemMetadata> filter) {
			// Checked before any subscription, so a null argument leaves nothing half-wired.
			if (collection == null) throw new ArgumentNullException("collection");
			// The view applies the filter, and later the sort, to the metadata entries, and
			// consumers only see the Items of entries it passes.
			this.enumerableView = new EnumerableView<ItemMetadata>(collection, filter);
			this.enumerableView.CollectionChanged += this.OnEnumerableViewCollectionChanged;
			this.monitoredItems = new List<ItemMetadata>();
			this.collection = collection;
			this.collection.CollectionChanged += this.OnWrappedCollectionChanged;
			// Subscribes to entries already present, while later additions are picked up by
			// OnWrappedCollectionChanged.
			AttachMetadataChangedHandlers();
		}

		#region IViewsCollection Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.</returns>
		public IEnumerator<object> GetEnumerator() {
			// ToList takes a snapshot, so changes to the view during enumeration do not disturb
			// the caller's loop.
			return enumerableView.Select(m => m.Item).ToList().GetEnumerator();
		}

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>A <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.</returns>
		IEnumerator IEnumerable.GetEnumerator() {
			return enumerableView.Select(m => m.Item).ToList().GetEnumerator();
		}

		/// <summary>
		/// Occurs when the collection changes.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Returns whether the collection contains the given item.
		/// </summary>
		/// <param name="value">The value to look for.</param>
		/// <returns>true if the collection contains the specified value; otherwise, false.</returns>
		public bool Contains(object value) {
			// Compares by reference rather than Equals, and only items that pass the filter count.
			return enumerableView.Any(m => m.Item == value);
		}
		#endregion

		#region Metadata Methods

		/// <summary>
		/// Attaches metadata changed handlers to the specified <see cref="ItemMetadata"/>.
		/// </summary>
		/// <param name="metadata">The <see cref="ItemMetadata"/>.</param>
		private void AttachMetadataChangedHandler(ItemMetadata metadata) {
			if (metadata == null) return;
			// Guards against a second subscription, which would reevaluate the entry twice for
			// each metadata change.
			if (monitoredItems.Contains(metadata)) return;
			metadata.MetadataChanged += this.OnItemMetadataChanged;
			monitoredItems.Add(metadata);
		}

		/// <summary>
		/// Attaches metadata changed handlers to all valid <see cref="ItemMetadata"/> in the collection.
		/// </summary>
		private void AttachMetadataChangedHandlers() {
			// Clears existing subscriptions first, so calling this again never subscribes an entry
			// twice.
			this.DetachMetadataChangedHandlers();
			foreach (ItemMetadata metadata in this.collection) {
				metadata.MetadataChanged += this.OnItemMetadataChanged;
				this.monitoredItems.Add(metadata);
			}
		}

		/// <summary>
		/// Attaches metadata changed handlers to the specified <see cref="IList"/> of <see cref="ItemMetadata"/>.
		/// </summary>
		/// <param name="items">An <see cref="IList"/> of <see cref="ItemMetadata"/>.</param>
		private void AttachMetadataChangedHandlers(System.Collections.IList items) {
			if (items == null) return;
			foreach (object item in items)
				AttachMetadataChangedHandler(item as ItemMetadata);
		}

		/// <summary>
		/// Detaches metadata changed handlers from the specified <see cref="ItemMetadata"/>.
		/// </summary>
		/// <param name="metadata">The <see cref="ItemMetadata"/>.</param>
		private void DetachMetadataChangedHandler(ItemMetadata metadata) {
			if (metadata == null) return;
			if (!monitoredItems.Contains(metadata)) return;
			metadata.MetadataChanged -= this.OnItemMetadataChanged;
			monitoredItems.Remove(metadata);
		}

		/// <summary>
		/// Detaches metadata changed handlers from all valid <see cref="ItemMetadata"/> in the collection.
		/// </summary>
		private void DetachMetadataChangedHandlers() {
			foreach (ItemMetadata item in this.monitoredItems) {
				item.MetadataChanged -= this.OnItemMetadataChanged;
			}
			// Cleared after the loop, since removing from the list inside the foreach would throw.
			this.monitoredItems.Clear();
		}

		/// <summary>
		/// Detaches metadata changed handlers from the specified <see cref="IList"/> of <see cref="ItemMetadata"/>.
		/// </summary>
		/// <param name="items">An <see cref="IList"/> of <see cref="ItemMetadata"/>.</param>
		private void DetachMetadataChangedHandlers(System.Collections.IList items) {
			if (items == null) return;
			foreach (object item in items)
				DetachMetadataChangedHandler(item as ItemMetadata);
		}
		#endregion

		#region Event Dispatchers

		/// <summary>
		/// Notifies the event.
		/// </summary>
		/// <param name="e">The NotifyCollectionChangedEventArgs instance containing the event data.</param>
		private void NotifyCollectionChanged(NotifyCollectionChangedEventArgs e) {
			// The local copy keeps a handler removed between the check and the call from causing a
			// null invocation.
			NotifyCollectionChangedEventHandler handler = this.CollectionChanged;
			if (handler != null) handler(this, e);
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Called when the view collection changes.
		/// </summary>
		private void OnEnumerableViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// The view reports ItemMetadata but listeners expect the views themselves, so both
			// lists are mapped to Item. The indices stay those of the filtered view.
			List<object> oldValues = null;
			if (e.OldItems != null) {
				oldValues = e.OldItems.Cast<ItemMetadata>().Select(m => m.Item).ToList();
			}

			List<object> newValues = null;
			if (e.NewItems != null) {
				newValues = e.NewItems.Cast<ItemMetadata>().Select(m => m.Item).ToList();
			}

			NotifyCollectionChangedEventArgs args = null;
			switch (e.Action) {
				case NotifyCollectionChangedAction.Add:
					args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newValues, e.NewStartingIndex);
					break;
				case NotifyCollectionChangedAction.Move:
					args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, oldValues, e.NewStartingIndex, e.OldStartingIndex);
					break;
				case NotifyCollectionChangedAction.Remove:
					args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldValues, e.OldStartingIndex);
					break;
				case NotifyCollectionChangedAction.Replace:
					args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newValues, oldValues, e.OldStartingIndex);
					break;
				case NotifyCollectionChangedAction.Reset:
				// Reset arguments carry no items, so unknown actions collapse to a plain Reset.
				default:
					args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
					break;
			}
			NotifyCollectionChanged(args);
		}

		/// <summary>
		/// Called when an item's metadata changes.
		/// </summary>
		private void OnItemMetadataChanged(object sender, System.EventArgs e) {
			ItemMetadata metadata = sender as ItemMetadata;
			// A metadata change can affect whether the entry passes the filter, so the view is
			// asked to reevaluate it.
			if (metadata != null)
				this.enumerableView.Reevaluate(metadata);
		}

		/// <summary>
		/// Called when the wrapped collection changes.
		/// </summary>
		private void OnWrappedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Update the metadata changed handlers
			switch (e.Action) {
				// Move is not handled because membership stays the same and existing subscriptions
				// remain valid.
				case NotifyCollectionChangedAction.Add:
					this.AttachMetadataChangedHandlers(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Remove:
					this.DetachMetadataChangedHandlers(e.OldItems);
					break;
				case NotifyCollectionChangedAction.Replace:
					// Detach must come before attach. If the same instance is in both lists,
					// reversing the order would leave it unsubscribed, because attach skips it as
					// already monitored and detach then removes it.
					this.DetachMetadataChangedHandlers(e.OldItems);
					this.AttachMetadataChangedHandlers(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Reset:
					this.DetachMetadataChangedHandlers();
					break;
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the sort comparison.
		/// </summary>
		/// <value>The sort comparison.</value>
		public Comparison<object> SortComparison {
			get { return this.sortComparison; }
			set {
				// Delegate inequality compares target and method, so assigning an equivalent
				// comparison does nothing.
				if (this.sortComparison != value) {
					this.sortComparison = value;
					if (this.sortComparison != null) {
						// Wraps the comparison so callers compare views while the view sorts the
						// metadata that carries them.
						this.enumerableView.SortComparison = (x, y) => this.sortComparison(x.Item, y.Item);
					}
					else
						this.enumerableView.SortComparison = null;
				}
			}
		}
		#endregion

	}

}
