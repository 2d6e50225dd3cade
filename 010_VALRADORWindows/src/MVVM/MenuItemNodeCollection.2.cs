using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VALRADOR.Windows.MVVM
{

  /// <summary>Collection of menu items.</summary>
  public class MenuItemNodeCollection : ObservableCollection<MenuItemBase>
  {
    /// <summary>Initializes a new instance of the <see cref="MenuItemNodeCollection"/> class.</summary>
    public MenuItemNodeCollection()
    {
    }

    /// <summary>Initializes a new instance of the <see cref="MenuItemNodeCollection"/> class.</summary>
    /// <param name="items">Nodes.</param>
    public MenuItemNodeCollection(IEnumerable<MenuItemNode> items)
      : base(items)
    {
    }
  }
}
