/*
 * Formats decibel values as text with one decimal and a dB or dBm suffix, and parses such text
 * back to a double for WPF bindings. The instance methods take the suffix from DecibelFormat,
 * which defaults to dBm. The static overload takes the suffix as a flag instead.
 */
using System;
using System.Windows.Data;

namespace MitaLor.SpectrumPC.Infrastructure.Converters
{
    [ValueConversion(typeof(double), typeof(string))]
    public class DecibelStringConverter : IValueConverter
    {
        public enum DecibelUnit
        {
            dB,
            dBm
        }
        public DecibelUnit DecibelFormat { get; set; }
        public DecibelStringConverter()
        {
            DecibelFormat = DecibelUnit.dBm;
        }


        #region IValueConverter Members

        /// <summary>
        /// Throws unless the target type accepts a string. The value must be a boxed double,
        /// otherwise the unboxing cast throws InvalidCastException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!targetType.IsAssignableFrom(typeof(string)))
            {
                throw new NotImplementedException();
            }
            return Convert((double)value);
        }

        /// <summary>
        /// Rounds to one decimal in the current culture. For example, -42.46 gives "-42.5 dBm".
        /// </summary>
        public string Convert(double value)
        {
            if (DecibelFormat == DecibelUnit.dB)
            {
                return string.Format("{0:0.0} dB", value);
            }
            else
            {
                return string.Format("{0:0.0} dBm", value);
            }
        }

        public static string Convert(double value, bool db)
        {
            if (db)
            {
                return string.Format("{0:0.0} dB", value);
            }
            else
            {
                return string.Format("{0:0.0} dBm", value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(double))
            {
                throw new NotImplementedException();
            }

            // it doesn't really matter what the DecibelFormat is
            // we are converting back to a double

            var str = value.ToString();
            // Keeps only the text before the first space and ignores the suffix, so "-42.5 dBm"
            // gives -42.5. Text with no space makes Substring throw.
            var substr = str.Substring(0, str.IndexOf(' '));
            return double.Parse(substr);
        }

        #endregion
    }
}
