/*
 * Converts numbers to text and parses text back into the value type named by NumberType, by
 * finding that type's static TryParse(string, out T) through reflection and invoking it. Validate
 * uses the same Parse step, so validation and ConvertBack agree on which text counts as a number.
 * Methods already found are cached per type in a dictionary shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WPFCustomControls.ValidationRules;

namespace WPFCustomControls.Converters
{
	/// <summary>
	/// Generic converter that can convert primitive numbers to a string, and vice versa.
	/// Automatically gets the TryParse method and invokes it via reflection when given a string.
	/// </summary>
	public class NumberToStringConverter : MaxValidationRule, IValueConverter
	{
		public Type NumberType
		{
			get { return mNumberType; }
			set
			{
				// Reference types are rejected because Parse uses Activator.CreateInstance to
				// build a default value to fill the out slot.
				if (null == value || false == value.IsValueType)
				{
					throw new ArgumentException("This converter only works with non-null Value types.");
				}
				mNumberType = value;
			}
		}
		private Type mNumberType = typeof(int);


		#region IValueConverter Members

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
			object result = null;
			if (Parse(value, out result))
			{
				return result;
			}

			return DependencyProperty.UnsetValue;
		}

		private bool Parse(object value, out object result)
		{
			MethodInfo parseMethod = GetTryParseMethod(NumberType);

			object resultValue = Activator.CreateInstance(NumberType);
			// The out argument travels inside this array, and Invoke writes the parsed value back
			// into slot 1, so the result is read from parameters[1] and not from resultValue.
			object[] parameters = new object[] { value.ToString(), resultValue };

			bool success = (bool)parseMethod.Invoke(null, parameters);
			if (success)
			{
				result = parameters[1];
				return true;
			}

			result = null;
			return false;
		}

		private MethodInfo GetTryParseMethod(Type type)
		{
			MethodInfo result = null;

			if (TryParseMethodCache.TryGetValue(type, out result))
			{
				return result;
			}

			// For int this finds int.TryParse(string, out int), and a value type without that
			// overload makes this method throw.
			result = NumberType.GetMethod("TryParse", new Type[] { typeof(string), type.MakeByRefType() });
			if (null == result)
			{
				throw new ArgumentException("Bound type does not have a TryParse method: " + type.ToString());
			}

			TryParseMethodCache[type] = result;
			return result;
		}

		private static Dictionary<Type, MethodInfo> TryParseMethodCache = new Dictionary<Type, MethodInfo>();

		#endregion

		#region IValidation Members 

		public override ValidationResult Validate(object value, CultureInfo cultureInfo) 
		{
			object result = null;

			if (false == Parse(value, out result))
			{
				// The message template from Messages["InvalidNumber"] receives the type's short
				// name, such as Int32, as its first placeholder.
				return new ValidationResult(false, string.Format(MaxValidationRule.Messages["InvalidNumber"].ToString(), NumberType.Name));
			}

			return new ValidationResult(true, null);
		}

		#endregion
	}
}
