/*
 * Creates a context query entry around an ActionItemIsCheckedContextQuery and keeps its Label
 * bound to that query's action item description, formatted through one shared converter. When the
 * path gives null or unset, the binding fallback and the converter both return the same
 * empty-label resource, so the label reads the same either way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using WPFCustomControls.ContextQueries;

namespace WPFCustomControls.Customization.ViewModel
{
    public class ActionItemIsCheckedContextQueryEntry : ContextQueryEntry
    {
        #region Construction/Destruction

        public ActionItemIsCheckedContextQueryEntry()
        {
            Query = new ActionItemIsCheckedContextQuery();
            // Source is this entry rather than a DataContext, so the path is read through this
            // entry's own Query property.
            Binding labelBinding = new Binding("Query.ActionItem.DescriptionText")
            {
                Source = this,
                Converter = sLabelConverter,
                FallbackValue = WPFCustomControlsResources.Resources["ActionItemIsCheckedContextQueryEmptyLabel"]
            };

            BindingOperations.SetBinding(this, LabelProperty, labelBinding);
        }

        #endregion

        #region Private Types

        private class LabelConverter : IValueConverter
        {
            /// <InheritDocs/>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null || (System.Windows.DependencyProperty.UnsetValue == value))
                {
                    return WPFCustomControlsResources.Resources["ActionItemIsCheckedContextQueryEmptyLabel"];
                }

                // The description text is passed as the first argument of the format resource.
                return String.Format(WPFCustomControlsResources.Resources["ActionItemIsCheckedContextQueryLabelFormat"].ToString(), value.ToString());
            }

            /// <InheritDocs/>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// The converter holds no state, so one static instance serves every entry.
        /// </summary>
        private static readonly LabelConverter sLabelConverter = new LabelConverter();

        #endregion
    }
}
