using System.Collections.Specialized;
using System.Configuration;

namespace MitaLor.ZenroTo.Properties
{
	/// <summary>
	/// The program's user settings, kept in the user's configuration file.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		/// <summary>
		/// The recently opened files, newest first (MostRecentlyUsedItems).
		/// </summary>
		[UserScopedSetting]
		public StringCollection RecentFiles
		{
			get { return (StringCollection)this["RecentFiles"]; }
			set { this["RecentFiles"] = value; }
		}
	}
}
