using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VALRADOR.Windows.MVVM
{
    public class MenuItemNodeCollection:ObservableCollection<MenuItemBase>
    {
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
