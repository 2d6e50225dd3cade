/*
 * Builds a menu tree under one shared root. Items are either appended at the top level or placed
 * by splitting their Path on '/' and walking down one level per segment. A node is created for any
 * segment that no existing sibling's Text matches. GetMenuRoot returns that root.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALRADOR.Windows.MVVM
{
    public class MainMenuService : IMenuService
    {
        private MainMenuNode menu = new MainMenuNode();

        public void AddTopLevelMenu(MenuItemNode node)
        {
            this.menu.Menus.Add(node);
        }

        public void RegisterMenu(MenuItemNode node)
        {
            // For a path of "File/Recent", the item lands in the children of Recent under File,
            // and either node is created if it is absent.
            var path = node.Path.Split('/');
            this.RegisterMenu(path.GetEnumerator(), this.menu.Menus, node);
        }


        public MainMenuNode GetMenuRoot()
        {
            return menu;
        }

        private void RegisterMenu(System.Collections.IEnumerator tokenEnumerator, MenuItemNodeCollection current, MenuItemNode item)
        {
            // Segments are used up, so the item is appended at this level, unless it is already
            // registered there.
            if(!tokenEnumerator.MoveNext())
            {
                //Add item to the current level
                if (!current.Contains(item))
                    current.Add(item);
                return;
            }

            // Only MenuItemNode siblings are searched, by Text, so the first match wins when two
            // share a text.
            MenuItemNode currentMenu = current.OfType<MenuItemNode>().FirstOrDefault(x => x.Text == tokenEnumerator.Current.ToString());
            if(currentMenu == null)
            {
                currentMenu = new MenuItemNode(string.Empty);
                currentMenu.Text = tokenEnumerator.Current.ToString();
                current.Add(currentMenu);
            }
            this.RegisterMenu(tokenEnumerator, currentMenu.Children, item);
        }
    }
}
