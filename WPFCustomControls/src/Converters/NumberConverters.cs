using System;
using System.Globalization;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Data;

namespace WPFCustomControls.Converters
{
	/// <summary>
	/// Converts a double to a string without showing NaN.
	/// If using this as an IValueConverter, specify a replacement for NaN in the
	/// "NanStringReplacement" property.
	/// </summary>
	[ValueConversion(typeof(double), typeof(string))] 
	public class DoubleToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A non-double value falls through to the replacement text, just as NaN does.
			if (value is double 
				&& false == double.IsNaN((double)value))
			{
				return value.ToString();
			}

            if (null == NaNStringReplacement)
            {
                return DependencyProperty.UnsetValue;
            }

			return NaNStringReplacement;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double result = 0.0;

			// The replacement text is matched without regard to case, so "n/a" and "N/A" both give
			// NaN when the replacement is "N/A".
			if (null != NaNStringReplacement
				&& 0 == string.Compare(value.ToString(), NaNStringReplacement, ignoreCase: true))
			{
				return double.NaN;
			}

			// The parse uses the current thread culture, not the culture argument.
			if (double.TryParse(value.ToString(), out result))
			{
				return result;
			}

			// Unparseable text leaves the source unchanged.
			return DependencyProperty.UnsetValue;
		}

		/// <summary>
		/// If ConvertBack is done (i.e. this is being used as an IValueConverter)
		/// then the string will be parsed to double.NaN. If this value is not set
		/// then anything that is NaN will be converted to DependencyProperty.UnsetValue.
		/// </summary>
		public string NaNStringReplacement { get; set; }
    }

	[ValueConversion(typeof(int), typeof(decimal))]
	public class IntegerToDecimalConverter : MarkupExtension, IValueConverter
	{
		// Static instance for when the converter is invoked from the XAML without a backing StaticResource
		public static readonly IntegerToDecimalConverter Converter = new IntegerToDecimalConverter();

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return Converter;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or non-int value throws an InvalidCastException here.
			return new decimal((int)value);
		}


		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// decimal.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4; values beyond
			// the Int32 range throw an OverflowException.
			return decimal.ToInt32(decimal.Round((decimal)value));
		}
	}
}
