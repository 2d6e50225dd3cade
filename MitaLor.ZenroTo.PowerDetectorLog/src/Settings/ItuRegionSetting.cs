/*
 * Stores the ITU region in application settings as an int. Only Region1 through Region3 are
 * accepted, and Region2 is the fallback.
 */
using System;
using VALRADOR.Data.BandId;

namespace MitaLor.ZenroTo.PowerDetectorLog.Settings
{
    class ItuRegionSetting : IItuRegionSetting
    {
        static readonly ItuRegion DefaultRegion = ItuRegion.Region2;

        public ItuRegion Get()
        {
            // Any failure reading the setting, or a stored number outside Region1 to Region3, ends
            // in the catch. The catch saves Region2 back and returns it, so later reads find a
            // valid value.
            try
            {
                var itu = Properties.Settings.Default.ItuRegion;
                if (itu < (int)ItuRegion.Region1 || itu > (int)ItuRegion.Region3)
                {
                    throw new Exception("value out of enum range");
                }
            }
            catch (Exception)
            {
                Set(DefaultRegion);
                return DefaultRegion;
            }

            switch (Properties.Settings.Default.ItuRegion)
            {
                case (int)ItuRegion.Region1:
                    return ItuRegion.Region1;
                case (int)ItuRegion.Region2:
                    return ItuRegion.Region2;
                case (int)ItuRegion.Region3:
                    return ItuRegion.Region3;
                default:
                    throw new Exception("Get: Internal Itu Region Setting has invalid value.");
            }
        }

        public void Set(ItuRegion region)
        {
            // An unlisted enum value throws before anything is saved, leaving the stored setting
            // unchanged.
            switch (region)
            {
                case ItuRegion.Region1:
                case ItuRegion.Region2:
                case ItuRegion.Region3:
                    Properties.Settings.Default.ItuRegion = (int)region;
                    break;
                default:
                    throw new Exception("Set: Internal Itu Region Setting has invalid value.");
            }

            // Each Set saves the settings immediately, including the fallback write made from Get.
            Properties.Settings.Default.Save();
        }
    }
}
