using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// The converter that clips a value before returning it.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    internal class TrimByValueConverter : IValueConverter
    {
        #region Conversion Methods

        /// <summary>
        /// Convert the provided value.
        /// </summary>
        /// <param name="value">The value to be translated.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">Implementation specific parameter.</param>
        /// <param name="culture">The culture to use when converting.</param>
        /// <returns>The appropriate representation of the passed-in value.</returns>
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            //Only handle targets of type double
            if (targetType == typeof(double))
            {
                //Clip the provided value and return it.
                return ((double)value) - ValueTrim;
            }

            // Any target type other than double gets UnsetValue, so the binding falls back to its
            // FallbackValue or the property default instead of receiving an unclipped value.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Convert the value back
        /// </summary>
        /// <param name="value">The value to be translated.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">Implementation specific parameter.</param>
        /// <param name="culture">The culture to use when converting.</param>
        /// <returns>The appropriate representation of the passed-in value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // The converter is one-way. A TwoWay binding that writes back through it will throw.
            throw new NotImplementedException();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The amount to trim away from the original value.
        /// </summary>
        public double ValueTrim
        {
            // It defaults to 0, and then Convert returns the value unchanged. Example: with
            // ValueTrim 4, a source of 100 yields 96. Nothing clamps the result, so a source of 3
            // yields -1.
            get;
            set;
        }

        #endregion
    }
}
