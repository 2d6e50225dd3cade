namespace VALRADOR.Windows.MVVM
{
  /// <summary>
  /// Service for registering menu items.
  /// </summary>
  public interface IMenuService
  {
    /// <summary>
    /// Root of the menu definitions.
    /// </summary>
    /// <returns>Root node.</returns>
    MainMenuNode GetMenuRoot();

    /// <summary>
    /// Add a node to list of top-level menus.
    /// </summary>
    /// <param name="node">Node to add, Text property must be set on it.</param>
    void AddTopLevelMenu(MenuItemNode node);

    /// <summary>
    /// Add a node to the list of registered nodes.  Will not register a node already registered.
    /// </summary>
    /// <param name="node">Node to add, Path value must be fully set on it, must already be registered.</param>
    void RegisterMenu(MenuItemNode node);
  }
}
