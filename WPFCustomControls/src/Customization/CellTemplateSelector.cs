using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFCustomControls.Customization.ViewModel;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// Template selector for properties datagrid
    /// </summary>
    internal class CellTemplateSelector : DataTemplateSelector
    {
        #region Public Methods and Operators

        /// <summary>
        /// Select the appropriate data template based on the passed-in object.
        /// </summary>
        /// <param name="item">An object for which a template is to be determined.</param>
        /// <param name="container">The <see cref="DependencyObject"/> the template will apply to.</param>
        /// <returns><see cref="DataTemplate"/> for the appropriate type.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var targetElement = container as FrameworkElement;
            var vm = item as PropertyRow;

            // If the container is not a FrameworkElement, we can't do anything so
            // defer to the base class
            if (targetElement == null || vm == null)
            {
                return base.SelectTemplate(item, container);
            }

            // Return appropriate template based on PropertyType
            if (typeof(bool).IsAssignableFrom(vm.PropertyType))
            {
                // FindResource throws if the key is not found in the container's resource scope.
                return (DataTemplate)targetElement.FindResource("BooleanTemplate");
            }

            // Int properties that have Bounds get the bounded editor. Unbounded int and decimal
            // properties share NumberTemplate.
            if (typeof(int).IsAssignableFrom(vm.PropertyType) && vm.Bounds.HasValue)
            {
                return (DataTemplate) targetElement.FindResource("BoundedIntegerTemplate");
            }

            if (typeof(int).IsAssignableFrom(vm.PropertyType)
                || typeof(decimal).IsAssignableFrom(vm.PropertyType))
            {
                return (DataTemplate) targetElement.FindResource("NumberTemplate");
            }

            if (typeof(double).IsAssignableFrom(vm.PropertyType))
            {
                return (DataTemplate) targetElement.FindResource("DoubleTemplate");
            }
            if (typeof(Enum).IsAssignableFrom(vm.PropertyType))
            {
                // Handle flags enum
                if (IsFlaggedEnum(vm.PropertyType))
                {
                    return (DataTemplate) targetElement.FindResource("FlaggedEnumTemplate");
                }
                return (DataTemplate)targetElement.FindResource("EnumTemplate");
            }

            if (typeof(ImageSource).IsAssignableFrom(vm.PropertyType))
            {
                return (DataTemplate)targetElement.FindResource("IconTemplate");
            }
            if (typeof(ContextViewModel).IsAssignableFrom(vm.PropertyType))
            {
                return (DataTemplate)targetElement.FindResource("ContextQueryTemplate");
            }
            if (typeof (System.Windows.Input.ICommand).IsAssignableFrom(vm.PropertyType))
            {
                return (DataTemplate)targetElement.FindResource("MaxActionCommandTemplate");
            }
            // The fallback honours IsReadOnly. None of the type-specific templates above check it.
            return vm.IsReadOnly
                       ? (DataTemplate)targetElement.FindResource("ReadOnlyStringTemplate")
                       : (DataTemplate)targetElement.FindResource("StringTemplate");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only FlagsAttribute declared directly on the enum type is checked. Inherited attributes
        /// are not searched.
        /// </summary>
        private static bool IsFlaggedEnum(Type enumType)
        {
            object[] attributes = enumType.GetCustomAttributes(typeof(FlagsAttribute), false);
            return (attributes.Length > 0);
        }

        #endregion
    }
}
