/*
 * Converts any non-null bound value to its text and parses text back to an int, giving
 * DependencyProperty.UnsetValue for null or unparsable input. ProvideValue returns one shared
 * static instance, so XAML can use it inline without a resource.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace WPFCustomControls.Converters
{
	[ValueConversion(typeof(int), typeof(string))]
	public class IntegerToStringConverter : MarkupExtension, IValueConverter
	{
		// Static instance for when the converter is invoked from the XAML without a backing StaticResource
		public static readonly IntegerToStringConverter Converter = new IntegerToStringConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (null != value)
			{
				return value.ToString();
			}

			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			int result = 0;
			// Text such as "12.5" or "abc" fails here, so the binding receives UnsetValue rather
			// than a number.
			if (int.TryParse(value.ToString(), out result))
			{
				return result;
			}

			return DependencyProperty.UnsetValue;
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return Converter;
		}
	}
}
