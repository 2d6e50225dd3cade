using System;

namespace VALRADOR.Data
{
	/// <summary>
	/// The id and name of an object, kept in place of the object itself.
	/// </summary>
	public class NamedReference
	{
		public Guid Id { get; set; }

		public string Name { get; set; }
	}
}
