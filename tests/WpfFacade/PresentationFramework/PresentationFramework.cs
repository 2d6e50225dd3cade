// Test-only stand-in for WPF's PresentationFramework (Mono has none): the types the tested logic
// names, so that its classes load under Mono. Nothing here draws or runs a UI.
using System;
using System.Globalization;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}

namespace System.Windows
{
    public class Window
    {
        public bool? ShowDialog()
        {
            throw new NotSupportedException("No windows in tests.");
        }
    }
}

namespace System.Windows.Controls
{
    public class DataGrid
    {
    }
}
