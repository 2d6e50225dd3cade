using System.Configuration;

namespace MitaLor.ZenroTo.PowerDetectorLog.Properties
{
    /// <summary>
    /// The module's user settings, kept in the user's configuration file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The ITU region the band lookup uses, 1 to 3 (ItuRegion as int).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("2")]
        public int ItuRegion
        {
            get { return (int)this["ItuRegion"]; }
            set { this["ItuRegion"] = value; }
        }
    }
}
