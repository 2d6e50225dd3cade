/*
 * Wraps a WPF window so callers can set its owner and show it modally or modelessly.
 */
using System.Windows;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
	public interface IWindow
	{
		Window Owner { get; set; }

		bool? ShowDialog();
		void Show();
	}
}
