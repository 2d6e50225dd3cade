/*
 * Holds a three-part file version and converts it to and from strict "major.minor.update" text.
 * The parameterless constructor gives 1.0.0.
 */
using System;
using System.Text.RegularExpressions;

namespace VALRADOR.Data.IO
{
	public class FileVersion
	{
		public FileVersion ()
		{
			// The first release version is 1.0.0
			Major = 1;
			Minor = 0;
			Update = 0;
		}

		public FileVersion (int major, int minor, int update)
		{
			Major = major;
			Minor = minor;
			Update = update;
		}

		public int Major { get; set; }
		public int Minor {get; set; }
		public int Update {get; set; }

		/// <summary>
		/// Accepts only three dot-separated digit runs: "2.10.3" gives Major 2, Minor 10 and Update
		/// 3, while "2.1" or " 2.1.3" throws InvalidOperationException. A part too large for int
		/// makes int.Parse throw, and a null string fails in IsMatch.
		/// </summary>
		public static FileVersion FromString (string versionString)
		{		
			var r = new Regex ("^\\d+\\.\\d+\\.\\d+$");
			if (!r.IsMatch (versionString))
				throw new InvalidOperationException ();

			var parts = versionString.Split ('.');
			var v = new FileVersion { Major = int.Parse (parts [0]),
							 		  Minor = int.Parse (parts [1]),
							 		  Update = int.Parse (parts [2])
									};
			return v;
		}

		public override string ToString ()
		{
			return string.Format ("{0}.{1}.{2}", Major, Minor, Update);
		}
	}
}
