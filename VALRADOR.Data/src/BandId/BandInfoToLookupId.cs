/*
 * One table row: a frequency span and the index of its description.
 */
namespace VALRADOR.Data.BandId
{
    internal struct BandInfoToLookupId
    {
        public double StartHz { get; set; }
        public double StopHz { get; set; }
        public int LookupIdToTextDescription { get; set; }
    }
}
