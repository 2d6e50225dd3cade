/*
 * Describes one change to a tracked collection: items added, items removed, or a single changed
 * item with an optional property name.
 */
using System;
using System.Collections;

namespace VALRADOR.Data
{
	public class TrackableCollectionChangedEventArgs
	{
		public TrackableCollectionChangedEventArgs (TrackableCollectionChangedAction a, IList items)
		{
			Action = a;			
			// Changed keeps only the first item, so an empty list fails. An action other than
			// these three throws ArgumentException.
			switch (Action){
				case TrackableCollectionChangedAction.Added:
					AddedItems = items;
					break;
				case TrackableCollectionChangedAction.Removed:
					RemovedItems = items;
					break;
				case TrackableCollectionChangedAction.Changed:
					ChangedItem = items[0];
					break;
				default:
					throw new ArgumentException ();
			}
		}
		
		/// <summary>
		/// Wraps the item in a one-element array, so Changed records exactly this item.
		/// </summary>
		public TrackableCollectionChangedEventArgs (TrackableCollectionChangedAction a, object item)
			: this (a, new[] { item })
		{
		}
		
		/// <summary>
		/// Always reports a Changed action for o.
		/// </summary>
		public TrackableCollectionChangedEventArgs (object o, string propertyName)
			: this (TrackableCollectionChangedAction.Changed, o)
		{
			PropertyName = propertyName;
		}
		
		public TrackableCollectionChangedAction Action { get; private set; }
		public IList AddedItems { get; set; }
		public IList RemovedItems { get; set; }
		public object ChangedItem { get; set; }
		public string PropertyName { get; set; }
	}
}
