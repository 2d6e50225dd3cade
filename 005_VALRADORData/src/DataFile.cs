using System;

namespace VALRADOR.Data
{
	/// <summary>
	/// A file included in a sweep, by its path relative to the sweep's folder.
	/// </summary>
	public class DataFile : GuidObject
	{
		private readonly string baseDirectory;

		public DataFile (string path, string baseDirectory, SiteDataType dataType, Guid id)
			: base (id)
		{
			Path = path;
			DataType = dataType;
			this.baseDirectory = baseDirectory;
		}

		/// <summary>Path relative to the sweep's folder.</summary>
		public string Path { get; private set; }

		public string AbsolutePath {
			get { return System.IO.Path.Combine (baseDirectory, Path); }
		}

		public SiteDataType DataType { get; private set; }

		/// <summary>Where the data was taken; null when not known.</summary>
		public Location Location { get; set; }
	}
}
