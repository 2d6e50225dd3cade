/*
 * Turns a menu-node collection into a view that is grouped by each item's Group property and
 * sorted by Group, then SortIndex. Convert accepts only IEnumerable as the target type and throws
 * otherwise.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

using VALRADOR.Windows.MVVM;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
  [ValueConversion(typeof(MenuItemNodeCollection), typeof(IEnumerable))]
  public class MenuCollectionViewConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (targetType != typeof(IEnumerable))
        throw new NotImplementedException();

      // For example, items (Group B, SortIndex 1), (Group A, SortIndex 5) and (Group A, SortIndex
      // 2) come out as A/2, A/5, B/1. A value that is not IEnumerable becomes a null Source.
      var cvs = new CollectionViewSource
      {
        GroupDescriptions = { new PropertyGroupDescription("Group") },
        SortDescriptions = {
                                   new SortDescription(){ PropertyName= "Group", Direction=ListSortDirection.Ascending},
                                   new SortDescription(){ PropertyName= "SortIndex", Direction=ListSortDirection.Ascending},
                                  },
        Source = value as IEnumerable
      };

      return cvs.View;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value.GetType() != typeof(CollectionViewSource))
        throw new NotImplementedException();

      return (value as CollectionViewSource).Source;
    }

    #endregion
  }
}
