/*
 * Lets a view model report whether it can close and try to close.
 */
namespace MitaLor.SpectrumPC.Infrastructure.MVVM
{
	public interface IViewModel
	{
		bool CanClose { get; }
		bool Close();
	}
}
