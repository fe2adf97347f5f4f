using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace WPFCustomControls.Converters
{
    /// <summary>
    /// Provides the appropriate boolean conversion.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class BooleanValueInverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Convert method implementation
        /// </summary>
        /// <param name="value">Boolean value to be inverted</param>
        /// <returns>Inverted boolean value</returns>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue passes straight through so the binding uses its fallback instead of
            // failing the cast; any other non-bool value throws InvalidCastException.
            if (DependencyProperty.UnsetValue == value)
            {
                return DependencyProperty.UnsetValue;
            }
            return !(bool)value;
        }
        
        /// <summary>
        /// ConvertBack method implementation.
        /// </summary>
        /// <param name="value">Boolean value to be inverted</param>
        /// <returns>Inverted boolean value</returns>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Invert value
            return Convert(value, targetType, parameter, culture);
        }

        /// <summary>
        /// Provide static singleton instance of the converter.
        /// </summary>
        public static readonly BooleanValueInverter Converter = new BooleanValueInverter();

        /// <summary>
        /// MarkupExtension implementation
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every XAML use shares this one stateless instance rather than the one the markup
            // parser created.
            return Converter;
        } // eof method: object ProvideValue(IServiceProvider serviceProvider)
    } // eof class: BooleanValueInverter
} // eof namespace: WPFCustomControls.Converters
