/*
 * Presents a read-only view over a TrackableCollection<T> received at construction. Reads of
 * contents (count, membership, index lookup, copying, enumeration) are forwarded to the wrapped
 * collection, so the view always shows its current contents rather than a snapshot. The wrapped
 * collection's change events are re-raised with this view as sender. Each mutating member of the
 * generic and non-generic collection interfaces throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace VALRADOR.Data
{
	public class ReadOnlyTrackableCollection<T> : ICollection<T>, ITrackableCollection, IList, INotifyCollectionChanged
				where T : INotifyPropertyChanged
	{
		/// <summary>
		/// Still mutable through its own reference, so the contents seen through this view can
		/// change even though callers of the view cannot change them.
		/// </summary>
		private readonly TrackableCollection<T> trackableCollection;

		public ReadOnlyTrackableCollection(TrackableCollection<T> trackableCollection)
		{
			this.trackableCollection = trackableCollection;

			// Subscribing once in the constructor is what lets changes made through the source
			// collection reach listeners of this view.
			this.trackableCollection.TrackableCollectionChanged += new TrackableCollectionChangedEventHandler(OnTrackableCollectionChanged);
			this.trackableCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(OnCollectionChanged);
		}

		public event TrackableCollectionChangedEventHandler TrackableCollectionChanged;
		public event TrackableCollectionRemovingEventHandler TrackableCollectionRemoving;
		private void OnTrackableCollectionChanged(object sender, TrackableCollectionChangedEventArgs args)
		{
			// Copying the delegate to a local before the null check means a handler that
			// unsubscribes between the check and the call cannot cause a null invocation.
			TrackableCollectionChangedEventHandler handler = this.TrackableCollectionChanged;
			if (handler != null)
			{
				// Passing this instead of sender makes listeners see the view, not the wrapped
				// collection, as the source of the change.
				handler(this, args);
			}
		}
		public event NotifyCollectionChangedEventHandler CollectionChanged;
		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			NotifyCollectionChangedEventHandler handler = this.CollectionChanged;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		void System.Collections.ICollection.CopyTo(Array array, int index)
		{
			((ICollection)this.trackableCollection).CopyTo(array, index);
		}
		bool System.Collections.ICollection.IsSynchronized
		{
			get { return ((ICollection)this.trackableCollection).IsSynchronized; }
		}
		object System.Collections.ICollection.SyncRoot
		{
			get { return ((ICollection)this.trackableCollection).SyncRoot; }
		}

		int IList.Add(object value)
		{
			throw new NotSupportedException();
		}
		void IList.Clear()
		{
			throw new NotSupportedException();
		}
		bool IList.Contains(object value)
		{
			return ((IList)this.trackableCollection).Contains(value);
		}
		int IList.IndexOf(object value)
		{
			return ((IList)this.trackableCollection).IndexOf(value);
		}
		void IList.Insert(int index, object value)
		{
			throw new NotSupportedException();
		}
		bool IList.IsFixedSize
		{
			get { return ((IList)this.trackableCollection).IsFixedSize; }
		}
		bool IList.IsReadOnly
		{
			// Reported as true whatever the wrapped collection says, matching the
			// NotSupportedException thrown by the mutating IList members.
			get { return true; }
		}
		void IList.Remove(object value)
		{
			throw new NotSupportedException();
		}
		void IList.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}
		object IList.this[int index]
		{
			get
			{
				return ((IList)this.trackableCollection)[index];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public int Count
		{
			get { return this.trackableCollection.Count; }
		}
		bool ICollection<T>.IsReadOnly
		{
			get { return true; }
		}
		public bool Contains(T item)
		{
			return this.trackableCollection.Contains(item);
		}
		public void CopyTo(T[] array, int arrayIndex)
		{
			this.trackableCollection.CopyTo(array, arrayIndex);
		}
		/// <summary>
		/// This returns the non-generic IEnumerator, so foreach over a variable of this class type
		/// yields object. The explicit IEnumerable&lt;T&gt; implementation below gives typed
		/// elements.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this.trackableCollection.GetEnumerator();
		}

		IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
		{
			return ((IEnumerable<T>)this.trackableCollection).GetEnumerator();
		}
		void ICollection<T>.Add(T item)
		{
			throw new NotSupportedException("Collection is readonly.");
		}
		bool ICollection<T>.Remove(T item)
		{
			throw new NotSupportedException("Collection is readonly.");
		}
		void ICollection<T>.Clear()
		{
			throw new NotSupportedException("Collection is readonly.");
		}
	}
}
