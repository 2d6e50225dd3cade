using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VALRADOR.Windows.MVVM
{
    /// <summary>Collection of menu items.</summary>
    public class MenuItemNodeCollection:ObservableCollection<MenuItemBase>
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

        public void RemoveSeparators()
        {
            // The separators are copied to a list first, because removing items while enumerating
            // the collection itself would throw.
            var separators = this.OfType<MenuSeparator>().ToList();

            foreach (var item in separators)
            {
                this.Remove(item);
            }
        }
    }
}
