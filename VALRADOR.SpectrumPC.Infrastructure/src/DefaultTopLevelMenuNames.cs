/*
 * Constant labels for the default top-level menus; the leading underscore marks the WPF access key
 * in a menu header.
 */
namespace MitaLor.SpectrumPC.Infrastructure
{
	public static class DefaultTopLevelMenuNames
	{
		public const string File = "_File";
		public const string Tools = "_Tools";
		public const string Window = "_Window";
		public const string Help = "_Help";
	}
}
