/*
 * Supplies a container style selector for menus. MenuSeparator items get the "separatorStyle"
 * resource and MenuItemNode items get "MenuItemStyle". Any other item gets null, so no style is
 * chosen for it. Both styles are read from application resources once, on first use of the class.
 */
using System.Windows;
using System.Windows.Controls;

using VALRADOR.Windows.MVVM;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
  public static class MenuItemContainerStyleSelectorProxy
  {
    static MenuItemContainerStyleSelectorProxy()
    {
      ItemContainerStyleSelector = new MenuItemStyleSelector();

      menuItemStyle = (Style)Application.Current.Resources["MenuItemStyle"];
      menuSeparatorStyle = (Style)Application.Current.Resources["separatorStyle"];
    }

    static Style menuItemStyle;
    static Style menuSeparatorStyle;

    public static StyleSelector ItemContainerStyleSelector { get; private set; }
    private class MenuItemStyleSelector : StyleSelector
    {
      public override Style SelectStyle(object item, DependencyObject container)
      {
        if (item is MenuSeparator)
          return MenuItemContainerStyleSelectorProxy.menuSeparatorStyle;

        if (item is MenuItemNode)
        {
          return MenuItemContainerStyleSelectorProxy.menuItemStyle;
        }

        return null;
      }

    }
  }
}
