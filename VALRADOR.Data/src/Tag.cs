using System;

namespace VALRADOR.Data
{
	/// <summary>
	/// A named label; referred to by TagReference.
	/// </summary>
	public class Tag : GuidObject
	{
		public Tag (string name)
		{
			Name = name;
		}

		public Tag (Guid id, string name)
			: base (id)
		{
			Name = name;
		}

		public string Name { get; set; }
	}
}
