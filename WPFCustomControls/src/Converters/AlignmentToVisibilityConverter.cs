/*
 * Converts between an alignment and a Visibility, and IsHorizontal chooses whether
 * HorizontalAlignment or VerticalAlignment is used. Only Stretch maps to Visible, and every other
 * alignment maps to Collapsed. ConvertBack loses information: Center converts to Collapsed, which
 * converts back to Right, or Top when vertical.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WPFCustomControls.Converters
{
    /// <summary>
    /// Converters HorizontalAlignment.Stretch or VerticalAlignment.Stretch to Visibility.Visible and any other alignment value to Visibility.Collapsed. Visibility.Visible converts back to Stretch, any other visibility to HorizontalAlignment.Right or VerticalAlignment.Top.
    /// </summary>
    public class AlignmentToVisibilityConverter : IValueConverter
    {
        #region Constructor

        /// <summary>
        /// Defaults to horizontal, so a binding on a VerticalAlignment must set IsHorizontal to
        /// false.
        /// </summary>
        public AlignmentToVisibilityConverter()
        {
            IsHorizontal = true;
        }

        #endregion

        #region Methods

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (IsHorizontal)
            {
                // The value must be a boxed alignment; a null value makes this cast throw.
                return ((HorizontalAlignment)value == HorizontalAlignment.Stretch ? Visibility.Visible : Visibility.Collapsed);
            }
            else
            {
                return ((VerticalAlignment)value == VerticalAlignment.Stretch ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (IsHorizontal)
            {
                // Hidden and Collapsed both return Right, so only Visible and Stretch survive a
                // round trip unchanged.
                return ((Visibility)value == Visibility.Visible ? HorizontalAlignment.Stretch : HorizontalAlignment.Right);
            }
            else
            {
                return ((Visibility)value == Visibility.Visible ? VerticalAlignment.Stretch : VerticalAlignment.Top);
            }
        }
        #endregion

        #region Properties
        public bool IsHorizontal
        {
            get;
            set;
        }
        #endregion
    }
}
