/*
 * Formats frequencies in hertz as text with an SI prefix from pico to peta, and parses such text
 * back for WPF bindings. Every formatting entry point first runs ConvertPreprocess, which picks a
 * unit group from the decimal magnitude and scales the value to match. Convert then derives its
 * decimal count from the group through GetDecimals, while the other entry points use a fixed
 * precision. ConvertBack handles only the units from Hz upward.
 */
using System;
using System.Windows.Data;

namespace MitaLor.SpectrumPC.Infrastructure.Converters
{
    [ValueConversion(typeof(double), typeof(string))]
    public class FrequencyStringConverter : IValueConverter
    {
        /// <summary>
        /// Indexed by unit group: group n divides the frequency by 1000 to the power n.
        /// </summary>
        private static readonly string[] StandardUnitsStrings = new[] { "Hz", "kHz", "MHz", "GHz", "THz", "PHz" };
        /// <summary>
        /// Indexed by sub-hertz group: group n multiplies the frequency by 1000 to the power n.
        /// ConvertPreprocess sets groups 1 to 4 here.
        /// </summary>
        private static readonly string[] SubHzUnitsStrings = new[] { "!?!", "mHz", "µHz", "nHz", "pHz" };

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!targetType.IsAssignableFrom(typeof(string)))
            {
                throw new NotImplementedException();
            }

            if (value.GetType() != typeof(double))
            {
                throw new NotImplementedException();
            }

            return Convert((double)value);
        }

        /// <summary>
        /// The decimal count grows with the group. For example, 2.4e9 gives group 3, display value
        /// 2.4 and "2.400000000 GHz", while 150 gives "150.0 Hz".
        /// </summary>
        public static string Convert(double frequency)
        {
            string units;
            double displayValue;
            int sigroup;

            ConvertPreprocess(frequency, out sigroup, out displayValue, out units);

            int decimals = GetDecimals(sigroup);
            var format = "{0:0." + "".PadRight(decimals, '0') + "} {1}";

            return string.Format(format, displayValue, units);
        }

        /// <summary>
        /// Uses the caller's decimal count. With limitToHzOrHigherUnits set, magnitudes below 1
        /// stay unscaled in Hz, so 0.25 with 2 decimals gives "0.25 Hz".
        /// </summary>
        public static string ConvertWithSimplePrecision(double frequency, int decimals, bool limitToHzOrHigherUnits = false)
        {
            string units;
            double displayValue;
            int sigroup;

            ConvertPreprocess(frequency, out sigroup, out displayValue, out units, limitToHzOrHigherUnits);

            var format = "{0:0." + "".PadRight(decimals, '0') + "} {1}";

            return string.Format(format, displayValue, units);
        }

        /// <summary>
        /// Both ends use four decimals and each picks its own unit. The start's unit is dropped
        /// when it matches the stop's, so 100e6 to 200e6 gives "100.0000 - 200.0000 MHz".
        /// </summary>
        public static string ConvertRangeWithSimplePrecision(double startFreq, double stopFreq)
        {
            string unitsStart, unitsEnd;
            double displayValueStart;
            double displayValueEnd;
            int sigroupStart;
            int sigroupEnd;

            ConvertPreprocess(startFreq, out sigroupStart, out displayValueStart, out unitsStart);
            ConvertPreprocess(stopFreq, out sigroupEnd, out displayValueEnd, out unitsEnd);
            string startStr;
            if (unitsStart == unitsEnd)
            {
                startStr = string.Format("{0:0.0000}", displayValueStart);   
            }
            else
            {
                startStr = string.Format("{0:0.0000} {1}", displayValueStart, unitsStart);
            }
            var endStr = string.Format("{0:0.0000} {1}", displayValueEnd, unitsEnd);
            return string.Format("{0} - {1}", startStr, endStr);
        }

        private static void ConvertPreprocess(double freq, out int sigroup, out double displayValue, out string units, bool limitToHzOrHigherUnits = false)
        {
            // The magnitude chooses the group, while displayValue keeps the sign. Zero gives a log
            // of negative infinity, but zero never reaches either switch.
            var v = Math.Log10(Math.Abs(freq));

            if (Math.Abs(freq) >= 1)
            {
                // The floor of the log is the power of ten, and every three powers share a unit.
                // For example, 45000 has log 4.65, floor 4, so it shows as 45 kHz.
                int m = (int)Math.Floor(v);
                switch (m)
                {
                    case 0:
                    case 1:
                    case 2:
                        sigroup = 0;
                        displayValue = freq;
                        break;
                    case 3:
                    case 4:
                    case 5:
                        sigroup = 1;
                        displayValue = freq / 1000;
                        break;
                    case 6:
                    case 7:
                    case 8:
                        sigroup = 2;
                        displayValue = freq / 1000000;
                        break;
                    case 9:
                    case 10:
                    case 11:
                        sigroup = 3;
                        displayValue = freq / 1000000000;
                        break;
                    case 12:
                    case 13:
                    case 14:
                        sigroup = 4;
                        displayValue = freq / 1000000000000;
                        break;
                    case 15:
                    case 16:
                    case 17:
                    default:
                        sigroup = 5;
                        displayValue = freq / 1000000000000000;
                        break;
                }
                units = StandardUnitsStrings[sigroup];


            }
            else if (Math.Abs(freq) > 0 && !limitToHzOrHigherUnits)
            {
                // Below 1 Hz the floor is negative. For example, 0.005 has log -2.3 and floor -3,
                // giving group 1, display value 5 and mHz.
                switch ((int)(Math.Floor(v)))
                {
                    case -3:
                    case -2:
                    case -1:
                        sigroup = 1;
                        displayValue = freq * 1000;
                        break;
                    case -6:
                    case -5:
                    case -4:
                        sigroup = 2;
                        displayValue = freq * 1000000;
                        break;
                    case -9:
                    case -8:
                    case -7:
                        sigroup = 3;
                        displayValue = freq * 1000000000;
                        break;
                    case -12:
                    case -13:
                    case -14:
                    // Powers -10 and -11, and any power below -14, also land in pHz.
                    default:
                        sigroup = 4;
                        displayValue = freq * 1000000000000;
                        break;
                }
                units = SubHzUnitsStrings[sigroup];
            }
            else
            {
                // Reached for zero, for NaN, and for magnitudes below 1 when
                // limitToHzOrHigherUnits is set. Each of these is shown unscaled in Hz.
                displayValue = freq;
                sigroup = 0;
                units = StandardUnitsStrings[0];
            }
        }

        /// <summary>
        /// Group 0 keeps one decimal and group n gets 3n decimals. For the standard units this
        /// keeps 1 Hz resolution, so MHz shows six decimals. Sub-hertz groups follow the same rule.
        /// </summary>
        private static int GetDecimals(int sigroup)
        {
            // standard units
            int decimals = 1;
            if (sigroup > 0 && sigroup < StandardUnitsStrings.Length)
            {
                decimals = sigroup*3;
            }
            return decimals;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(double))
            {
                throw new NotImplementedException();

            }

            var str = value.ToString();

            bool found = false;
            int foundAt = 0;
            int index = -1;

            // Scans from PHz down to Hz, so a prefixed unit matches before the plain "Hz"
            // contained in it.
            for (int i = StandardUnitsStrings.Length - 1; i >= 0; i--)
            {
                index = str.IndexOf(StandardUnitsStrings[i]);
                if (index != -1)
                {
                    found = true;
                    foundAt = i;
                    break;
                }
            }

            if (!found)
            {
                throw new FormatException("Frequency Parse");
            }


            // Drops the single character before the unit, so exactly one separator must precede
            // it. For example, "2.400 GHz" yields 2.400 times 10^9.
            var substr = str.Substring(0, index-1);
            return double.Parse(substr)*Math.Pow(10, foundAt*3);
        }

        #endregion
    }
}
