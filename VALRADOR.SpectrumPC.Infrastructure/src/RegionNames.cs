/*
 * Names of Prism regions that views are placed into.
 */
namespace MitaLor.SpectrumPC.Infrastructure
{
	public static class RegionNames
	{
		public const string MainRegion = "MainRegion";
		public const string MenuRegion = "MenuRegion";
	}
}
