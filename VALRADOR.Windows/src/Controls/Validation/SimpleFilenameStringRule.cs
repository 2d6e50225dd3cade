/*
 * Checks a bound value as a simple file name and stops at the first check it fails: null, blank or
 * whitespace-only, invalid file name characters, invalid path characters, then non-ASCII
 * characters. Each failure returns an invalid result with its own message. A value that passes
 * every check returns a valid result with no error content.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Controls;

namespace VALRADOR.Windows.Controls.Validation
{
    public class SimpleFilenameStringRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(false, "The value must contain characters");
            }

            string s = value.ToString();

            if (string.IsNullOrWhiteSpace(s))
            {
                return new ValidationResult(false, "The value must not be blank or contain only whitespace");
            }

            if (s.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return new ValidationResult(false, "The value must not contain invalid filename characters");
            }

            if (s.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return new ValidationResult(false, "The value must not contain invalid folder characters");
            }

            // Comparing this with the original catches any character that ASCII cannot hold. For
            // example, "café" comes back changed, so it is rejected.
            string s2 = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(s));  // This will convert any non-ASCII characters to '?'.

            if (s2 != s)
            {
                return new ValidationResult(false, "The value must contain only simple characters for VALRADOR device compatibility reasons");
            }

            return new ValidationResult(true, null);
        }
    }
}
