/*
 * Registered as IWindowMenu; ActiveWindow passes straight through to WindowCommands, refreshing
 * the window commands' enabled state.
 */
using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
  public class WindowMenu : IWindowMenu
  {
    public WindowMenu()
    {

    }

    public object ActiveWindow
    {
      get { return WindowCommands.ActiveWindow; }
      set { WindowCommands.ActiveWindow = value; }
    }
  }
}
