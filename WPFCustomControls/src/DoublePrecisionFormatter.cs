/*
 * Formats a decimal bound value as fixed-point text with a configurable number of decimal places,
 * for one-way display.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace WPFCustomControls
{
    public class DoublePrecisionFormatter : IValueConverter
    {
        #region "IValueConverter Members"

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With Precision 2, the format string is "F2", so 3.14159m becomes "3.14".
            string formatString = string.Format("F{0}", Precision);
            // The value must be a boxed decimal, or the cast throws.
            return ((System.Decimal)value).ToString(formatString, NumberFormatInfo.CurrentInfo);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing tells WPF to leave the source value untouched.
            return Binding.DoNothing;
        }
        #endregion

        /// <summary>
        /// Gets and sets the number of decimal places to use when formatting the value.
        /// </summary>
        public int Precision { get; set; }
    }
}
