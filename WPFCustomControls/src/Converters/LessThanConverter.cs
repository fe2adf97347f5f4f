using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace WPFCustomControls.Converters
{
	/// <summary>
	/// Converts an incoming [number] value to true if it is less than
	/// the provided value.
	/// </summary>
	public class LessThanConverter : MarkupExtension, IValueConverter
	{
		// Static instance for when the converter is invoked from the XAML without a backing StaticResource
		public static readonly LessThanConverter Converter = new LessThanConverter();

		/// <summary>
		/// Every use in XAML returns the same shared instance, so the converter must keep no
		/// per-binding state.
		/// </summary>
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return Converter;
		}

		#region IValueConverter

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			IComparable compareTo = value as IComparable;
            if (compareTo == null)
            {
                // Null or non-comparable values leave the target property unset instead of
                // producing false.
                return DependencyProperty.UnsetValue;
            }

			// The parameter is compared as given; a string parameter against a numeric value makes
			// CompareTo throw rather than return false.
			return (compareTo.CompareTo(parameter) < 0);
		}


		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
