namespace VALRADOR.Data
{
	/// <summary>
	/// What a TrackableCollectionChangedEventArgs reports.
	/// </summary>
	public enum TrackableCollectionChangedAction
	{
		Added,
		Removed,
		Changed
	}

	public delegate void TrackableCollectionChangedEventHandler (object sender, TrackableCollectionChangedEventArgs e);

	/// <summary>
	/// Raised before items leave the collection; the args carry the items with the Removed action.
	/// </summary>
	public delegate void TrackableCollectionRemovingEventHandler (object sender, TrackableCollectionChangedEventArgs e);

	/// <summary>
	/// A collection that reports additions, removals and changes to its items.
	/// </summary>
	public interface ITrackableCollection
	{
		event TrackableCollectionChangedEventHandler TrackableCollectionChanged;
		event TrackableCollectionRemovingEventHandler TrackableCollectionRemoving;
	}
}
