using System.Collections.Generic;

namespace VALRADOR.Data.BandId
{
    /// <summary>
    /// A list of band entries where Find uses the earliest entry among equal overlaps, so insertion
    /// order matters.
    /// </summary>
    internal class BandInfoToLookupIdList : List<BandInfoToLookupId>
    {
        /// <summary>
        /// Adds a band description to the ID list. Should be inserted into the db in ascending order of start/stop as it is
        /// important that the database be queried from lowest to highest start/stop.
        /// </summary>
        /// <param name="start">Start frequency of the description</param>
        /// <param name="stop">Stop frequency of the description</param>
        /// <param name="lookupId">Id in Lookup to get the actual description</param>
        public void Add(double start, double stop, int lookupId)
        {
            // Calls the base List Add with one struct; nothing here sorts the entries or checks
            // that start is below stop.
            this.Add(new BandInfoToLookupId() { StartHz = start, StopHz = stop, LookupIdToTextDescription = lookupId });
        }
    }

}
