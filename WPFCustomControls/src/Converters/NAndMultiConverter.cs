/*
 * Multi-binding converter that returns the logical NAND of its inputs: true when any input is
 * false, false when all inputs are true, and false for an empty array. An unset input makes the
 * result unset. ProvideValue returns one shared static instance, so XAML can use the converter as
 * a markup extension.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace WPFCustomControls.Converters {
    public class NAndMultiConverter : MarkupExtension, IMultiValueConverter {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
          foreach (var value in values) {
            if (value == DependencyProperty.UnsetValue) {
              return DependencyProperty.UnsetValue;
            }
          }
          // Each value must box a bool, because the cast throws on any other type.
          foreach (bool value in values) {
            if (!value) return true;
          }
          return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }

        public static readonly NAndMultiConverter Converter = new NAndMultiConverter();

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return Converter;
        }
    }
}
