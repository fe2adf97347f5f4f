/*
 * Accepts a value only if its string form parses as a double; otherwise it returns the
 * InvalidDouble message from the shared dictionary.
 */
using System.Globalization;
using System.Windows.Controls;

namespace WPFCustomControls.ValidationRules
{
    public class DoubleValidationRule : MaxValidationRule
    {
        public override ValidationResult Validate(  object value, CultureInfo cultureInfo   )
        {
            double convertedValue = 0;
            // Parsing uses the thread's current culture, not the cultureInfo argument.
            if ( !double.TryParse( value.ToString(), out convertedValue ) )
            {
                return new ValidationResult(false, Messages["InvalidDouble"]);
            }

            return new ValidationResult(true, null);
        }
    }
}
