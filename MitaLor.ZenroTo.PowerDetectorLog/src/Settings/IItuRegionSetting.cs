namespace MitaLor.ZenroTo.PowerDetectorLog.Settings
{
    /// <summary>
    /// Interface for getting and setting the ITU region setting
    /// </summary>
    public interface IItuRegionSetting
    {
        /// <summary>
        /// Get the ItuRegion.
        /// </summary>
        VALRADOR.Data.BandId.ItuRegion Get();

        /// <summary>
        /// Set the ItuRegion setting
        /// </summary>
        void Set(VALRADOR.Data.BandId.ItuRegion region);
    }
}
