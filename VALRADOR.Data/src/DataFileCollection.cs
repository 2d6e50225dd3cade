/*
 * Specializes TrackableCollection for DataFile items and adds no members of its own.
 */
namespace VALRADOR.Data
{
	public class DataFileCollection : TrackableCollection<DataFile>
	{
		public DataFileCollection ()
		{
		}
	}
}
