/*
 * Supplies a group style selector that ignores the group and level it is given and always returns
 * one GroupStyle. That style's header template is the "GroupHeaderTemplate" resource, read once on
 * first use of the class.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
  public static class MenuGroupStyleSelectorProxy
  {
    static MenuGroupStyleSelectorProxy()
    {
      MenuGroupStyleSelector = new GroupStyleSelector(SelectGroupStyle);
      Style = new GroupStyle() { HeaderTemplate = (DataTemplate)Application.Current.Resources["GroupHeaderTemplate"] };
    }

    public static GroupStyleSelector MenuGroupStyleSelector { get; private set; }

    static GroupStyle Style { get; set; }
    public static GroupStyle SelectGroupStyle(CollectionViewGroup grp, int target)
    {
      Debug.Assert(Style != null);

      return Style;
    }
  }
}
