namespace VALRADOR.Data.BandId
{
    /// <summary>
    /// ITU radio regions: 1 Europe, Africa and the Middle East; 2 the Americas; 3 Asia and Oceania.
    /// The values are stored as integers in the settings.
    /// </summary>
    public enum ItuRegion
    {
        Region1 = 1,
        Region2 = 2,
        Region3 = 3,
        RegionMinimumValue = Region1
    }
}
