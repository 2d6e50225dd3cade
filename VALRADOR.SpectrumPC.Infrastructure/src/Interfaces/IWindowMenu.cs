/*
 * Exposes the currently active window, untyped, for a window menu.
 */
namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
	public interface IWindowMenu
	{
		object ActiveWindow { get; set; }
	}
}
