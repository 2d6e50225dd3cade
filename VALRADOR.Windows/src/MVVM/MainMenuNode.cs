/*
 * Root of the menu tree, holding the top-level items in Menus.
 */
namespace VALRADOR.Windows.MVVM
{
    public class MainMenuNode
    {
        public MainMenuNode()
        {
            this.Menus = new MenuItemNodeCollection();
        }

        public MenuItemNodeCollection Menus { get; private set; }
    }
}
