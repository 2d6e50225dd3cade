namespace VALRADOR.Data.BandId
{
    /// <summary>
    /// Looks up the frequency band of a frequency range in an ITU region.
    /// </summary>
    public interface IBandIdDatabase
    {
        BandId Find(double startFreqHz, double stopFreqHz, ItuRegion desiredRegion);

        BandId Find(double centerFreqHz, ItuRegion region);
    }
}
