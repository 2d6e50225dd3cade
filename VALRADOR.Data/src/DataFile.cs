using System;

namespace VALRADOR.Data
{
	/// <summary>
	/// A file included in a sweep, by its path relative to the sweep's folder.
	/// </summary>
	public class DataFile : GuidObject
	{
		public DataFile (string path, string baseDirectory, SiteDataType dataType, Guid id)
			: base (id)
		{
			Path = path;
			DataType = dataType;
		}

		/// <summary>Path relative to the sweep's folder.</summary>
		public string Path { get; private set; }

		public SiteDataType DataType { get; private set; }

		/// <summary>Where the data was taken; null when not known.</summary>
		public Location Location { get; set; }
	}
}
