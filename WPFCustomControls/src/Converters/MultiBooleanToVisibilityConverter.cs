/*
 * Combines several bound values into one Visibility: Visible when the booleans pass an AND (the
 * default) or, with LogicalAnd false, an OR, and Collapsed otherwise. Values are read in order and
 * the result returns as soon as it is decided. Converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WPFCustomControls.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class MultiBooleanToVisibilityConverter : IMultiValueConverter
    {
        public MultiBooleanToVisibilityConverter()
        {
            LogicalAnd = true;
        }
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Seeding with LogicalAnd starts AND at true and OR at false; an empty array thus
            // gives Visible for AND and Collapsed for OR.
            bool result = LogicalAnd;
            for (int iIndex = 0; iIndex < values.Length; iIndex++)
            {
                // A non-bool value that is reached before the result is decided collapses the
                // target in either mode.
                if (!(values[iIndex] is bool))
                {
                    return this.ConvertBooleanToVisibility(false);
                }

                bool bVal = (bool)values[iIndex];
                if (LogicalAnd)
                {
                    // and
                    result = result && bVal;
                    // The first false ends an AND, e.g. {true, false, "x"} gives Collapsed without
                    // reading "x".
                    if (!result)
                    {
                        return this.ConvertBooleanToVisibility(false);
                    }
                }
                else
                {
                    // or
                    result = result || bVal;
                    // The first true ends an OR.
                    if (result)
                    {
                        return this.ConvertBooleanToVisibility(true);
                    }
                }
            }

            return this.ConvertBooleanToVisibility(result);
        }

        private Visibility ConvertBooleanToVisibility(bool aValue)
        {
            if (!aValue)
            {
                return System.Windows.Visibility.Collapsed;
            }

            return System.Windows.Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public bool LogicalAnd
        {
            get;
            set;
        }
    }
}
