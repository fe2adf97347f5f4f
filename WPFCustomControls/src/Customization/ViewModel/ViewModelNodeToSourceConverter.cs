using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.Windows;

namespace WPFCustomControls.Customization.ViewModel
{
    /// <summary>
    /// A one-way binding converter whereby a RibbonPanelSource can be mapped to one of two sources:
    /// RibbonPanelSource or a RibbonPanel that hosts a RibbonPanelSource.
    /// 
    /// Using the RibbonPanel as the source will automatically grab the RibbonPanelSource.
    /// </summary>
    [ValueConversion(typeof(object), typeof(RibbonPanelSource))]
    internal class ViewModelNodeToSourceConverter : IValueConverter
    {
        /// <summary>
        /// Convert the provided value.
        /// </summary>
        /// <param name="value">The value to be translated.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">Implementation specific parameter.</param>
        /// <param name="culture">The culture to use when converting.</param>
        /// <returns>The appropriate representation of the passed-in value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Given a panel, the converter returns its Source, which may be null. Any other type
            // yields UnsetValue.
            if (value is RibbonPanel)
            {
                return ((RibbonPanel)value).Source;
            }
            else if (value is RibbonPanelSource)
            {
                return (RibbonPanelSource)value;
            }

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
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only. Writing back through this converter throws.
            throw new NotImplementedException();
        }
    }
}
