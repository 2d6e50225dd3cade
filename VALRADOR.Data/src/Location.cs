using System;
using System.Collections.Generic;

namespace VALRADOR.Data
{
	/// <summary>
	/// A place in a site, with the places inside it.
	/// </summary>
	public class Location : GuidObject
	{
		public Location (string name, Guid id, bool readOnly)
			: base (id)
		{
			Name = name;
			ReadOnly = readOnly;
			Locations = new List<Location> ();
		}

		public string Name { get; set; }

		public bool ReadOnly { get; private set; }

		public List<Location> Locations { get; private set; }
	}
}
