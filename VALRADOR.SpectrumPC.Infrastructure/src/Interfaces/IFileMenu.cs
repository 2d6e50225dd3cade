/*
 * File menu contract: an open command, Prism composite save, export and print commands that
 * modules can register into, and registration of file extension filters.
 */
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
	public interface IFileMenu
	{
		ICommand OpenFile { get; }
		CompositeCommand SaveCommand { get; }
		CompositeCommand ExportCommand { get; }
		CompositeCommand PrintCommand { get; }

		void RegisterFileExtension(FileExtensionFilter filter);
		void DeregisterFileExtension(FileExtensionFilter filter);
	}
}
