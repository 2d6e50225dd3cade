using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace VALRADOR.Data
{
	/// <summary>
	/// An observable collection that also raises TrackableCollectionChanged for items added and
	/// removed, and for an item whose PropertyChanged fires while it is in the collection.
	/// </summary>
	public class TrackableCollection<T> : ObservableCollection<T>, ITrackableCollection
	{
		public TrackableCollection ()
		{
		}

		public TrackableCollection (IEnumerable<T> items)
			: base (items)
		{
			// The base constructor copies the items without InsertItem. They are hooked here, and
			// no Added events are raised for them.
			foreach (var item in this) {
				Hook (item, true);
			}
		}

		public event TrackableCollectionChangedEventHandler TrackableCollectionChanged;
		public event TrackableCollectionRemovingEventHandler TrackableCollectionRemoving;

		public void AddRange (IEnumerable<T> items)
		{
			// Snapshotted so a sequence built over this collection is not changed while it is
			// enumerated. Each item raises its own Added event.
			foreach (var item in items.ToList ()) {
				Add (item);
			}
		}

		protected override void InsertItem (int index, T item)
		{
			base.InsertItem (index, item);
			Hook (item, true);
			OnTrackableCollectionChanged (new TrackableCollectionChangedEventArgs (TrackableCollectionChangedAction.Added, item));
		}

		protected override void SetItem (int index, T item)
		{
			// A replace becomes a remove then an insert. It raises Removing, Removed and Added,
			// and CollectionChanged reports a remove and an add rather than a replace.
			RemoveItem (index);
			InsertItem (index, item);
		}

		protected override void RemoveItem (int index)
		{
			T item = this [index];
			// Raised before the item leaves, so handlers still find it in the collection.
			TrackableCollectionRemoving?.Invoke (this, new TrackableCollectionChangedEventArgs (TrackableCollectionChangedAction.Removed, item));
			base.RemoveItem (index);
			Hook (item, false);
			OnTrackableCollectionChanged (new TrackableCollectionChangedEventArgs (TrackableCollectionChangedAction.Removed, item));
		}

		protected override void ClearItems ()
		{
			// Snapshotted before clearing so the items can be reported and unhooked. Clearing an
			// empty collection raises no tracking events.
			var items = this.ToArray ();
			if (items.Length > 0) {
				TrackableCollectionRemoving?.Invoke (this, new TrackableCollectionChangedEventArgs (TrackableCollectionChangedAction.Removed, items));
			}
			base.ClearItems ();
			foreach (var item in items) {
				Hook (item, false);
			}
			if (items.Length > 0) {
				OnTrackableCollectionChanged (new TrackableCollectionChangedEventArgs (TrackableCollectionChangedAction.Removed, items));
			}
		}

		protected virtual void OnTrackableCollectionChanged (TrackableCollectionChangedEventArgs args)
		{
			TrackableCollectionChanged?.Invoke (this, args);
		}

		private void Hook (T item, bool attach)
		{
			var notifying = item as INotifyPropertyChanged;
			// Items without change notification are tracked for adds and removals only.
			if (notifying == null) {
				return;
			}
			if (attach) {
				// An item added twice is hooked twice, so one property change raises two events.
				// Removing one copy unhooks one.
				notifying.PropertyChanged += OnItemPropertyChanged;
			} else {
				notifying.PropertyChanged -= OnItemPropertyChanged;
			}
		}

		private void OnItemPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			// The item is passed through as the event's sender.
			OnTrackableCollectionChanged (new TrackableCollectionChangedEventArgs (sender, e.PropertyName));
		}
	}
}
