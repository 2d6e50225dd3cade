using System;

namespace VALRADOR.Data
{
	/// <summary>
	/// An object that knows whether it has unsaved changes.
	/// </summary>
	public interface IDirtyObject
	{
		bool IsDirty { get; }

		event EventHandler DirtyChanged;
	}
}
