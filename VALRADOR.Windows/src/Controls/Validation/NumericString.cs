using System;
using System.Windows;
using System.Windows.Controls;

namespace VALRADOR.Windows.Controls.Validation
{
    /// <summary>
    /// This is a rule that performs validation of a String against a minimum and maximum range of int
    /// values. By default the NumericRange is 0-100 inclusive
    /// </summary>
    public class NumericString : ValidationRule
    {
        //Define our default min/max
        public BindableNumericRange NumericRange { get; set; }

        public NumericString()
        {
            // Minimum and Maximum both default to 0 as dependency properties, so without this
            // range the rule would accept only 0.
            NumericRange = new BindableNumericRange { Minimum = 0, Maximum = 100 };
        }


        /// <summary>
        /// Bounds are inclusive, so a value equal to Minimum or Maximum passes. If Minimum is
        /// greater than Maximum, every number fails.
        /// </summary>
        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            //Check for null
            if (value == null)
            {
                return new ValidationResult(false, "Value is not defined.");
            }
            try
            {
                // Empty or non-numeric text and numbers outside the int range throw here. The
                // catch below turns them into a failed result. cultureInfo is used as the format
                // provider.
                int userValue = int.Parse(value.ToString(), cultureInfo);
                if (userValue < NumericRange.Minimum)
                {
                    return new ValidationResult(false, "Value entered is less than the minimum expected value.");
                }
                if (userValue > NumericRange.Maximum)
                {
                    return new ValidationResult(false, "Value entered is greater than the maximum expected value.");
                }
            }
            catch (Exception)
            {
                // Every exception from parsing, including overflow, produces this one message.
                return new ValidationResult(false, "Value is missing or not in the correct format.");
            }

            //All good
            return ValidationResult.ValidResult;
        }

    }


    /* This little class is just a supporting class */
    public class BindableNumericRange : DependencyObject
    {
        //Define our Dependency Properties so we are able to set this in XAML as a {StaticResource }
        public int Minimum
        {
            get { return (int)this.GetValue(MinimumProperty); }
            set { this.SetValue(MinimumProperty, value); }
        }

        //Define another Dependency Property
        public int Maximum
        {
            get { return (int)this.GetValue(MaximumProperty); }
            set { this.SetValue(MaximumProperty, value); }
        }


        //Register the Dependency Properties
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(BindableNumericRange), new UIPropertyMetadata(0));
        /// <summary>
        /// Both properties default to 0, so a range built without setting them accepts only 0.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(BindableNumericRange), new UIPropertyMetadata(0));
    }
}
