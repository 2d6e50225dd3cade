/*
 * Converts between Visibility and bool for bindings. Visible gives true, and every other value,
 * Hidden included, gives false. Back, true gives Visible and false gives Collapsed, so Hidden does
 * not round-trip.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace VALRADOR.Windows.Controls
{
    public class VisibilityToBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            return (Visibility)value == Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
    }
}
