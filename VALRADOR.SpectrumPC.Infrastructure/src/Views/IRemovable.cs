/*
 * Lets an item report whether it can be removed, attempt removal, and announce removal.
 */
using System;

namespace MitaLor.SpectrumPC.Infrastructure.Views
{
	public interface IRemovable
	{
		event EventHandler Removed;
		bool Removable { get; }
		bool Remove();
	}
}
