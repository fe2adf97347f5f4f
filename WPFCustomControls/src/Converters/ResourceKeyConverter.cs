using System.Windows;
using System.Windows.Data;

namespace WPFCustomControls.Converters
{
    /// <summary>
    /// Finds a string resource based on its key.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class ResourceKeyConverter : IValueConverter
    {
        #region Properties
        
        public ResourceDictionary Resources
        {
            get;
            set;
        }

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Example: "Menu.Open" is looked up as "MenuOpen". If that key is missing or maps to an
        /// empty string, "Menu.Open" itself is returned. A non-string value throws on the cast.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning UnsetValue makes the binding use its FallbackValue or the target's
            // default, so the label is never set to null or an empty string.
            if (null == Resources || null == value || string.Empty.Equals(value) || DependencyProperty.UnsetValue == value)
                return DependencyProperty.UnsetValue;

            // remove any "." from the resource key.
            string keyStr = ((string)value).Replace(".", "");

            // Lookup the string resource.
            string result = Resources.Contains(keyStr) ? Resources[keyStr].ToString() : string.Empty;

            // If we did not find the string resource, then return the key.
            if (string.IsNullOrEmpty(result))
                result = (string)value;
            
            return result;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way only.
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
