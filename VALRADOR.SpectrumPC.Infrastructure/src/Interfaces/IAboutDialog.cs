namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
	/// <summary>
	/// The About box, shown modally over the main window.
	/// </summary>
	public interface IAboutDialog : IWindow
	{
	}
}
