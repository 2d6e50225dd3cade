using System;
using System.Windows.Controls;

namespace VALRADOR.Windows.Controls.Validation
{
    /// <summary>
    /// This is a rule that performs validation of a String and returns true if the value is a valid non whitespace input
    /// </summary>
    public class NotStringIsNullOrWhiteSpace : ValidationRule
    {
        /// <summary>
        /// The value is judged by its ToString text. Null, empty and all-whitespace input fail,
        /// while non-string values such as numbers pass whenever their text is non-blank.
        /// </summary>
        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            //Check for null
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return new ValidationResult(false, "The value must not be blank or contain only whitespace");
            }

            //All good
            return new ValidationResult(true, null);
        }
    }
}
