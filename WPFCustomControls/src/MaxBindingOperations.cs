/*
 * Attaches a single-property data binding from an explicit source object to a dependency property
 * in code. The three shorter CreateBinding overloads supply a null converter, BindingMode.Default,
 * or both, and forward to the six-parameter overload, which builds and applies the Binding; the
 * class keeps no state.
 */
namespace WPFCustomControls
{
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Being abstract, it cannot be instantiated, so callers use only its static methods.
    /// </summary>
    internal abstract class MaxBindingOperations
    {
        #region Class methods

        public static BindingExpressionBase CreateBinding
        (
            object              source,
            string              sourcePropertyName,
            DependencyObject    target,
            DependencyProperty  targetProperty
        )
        {
            // BindingMode.Default defers to the target property's metadata, for example TwoWay for
            // TextBox.Text and OneWay for most others.
            return CreateBinding
            (
                source,
                sourcePropertyName,
                target,
                targetProperty,
                converter:    null,
                mode:         BindingMode.Default
            );
        }

        public static BindingExpressionBase CreateBinding
        (
            object              source,
            string              sourcePropertyName,
            DependencyObject    target,
            DependencyProperty  targetProperty,
            IValueConverter     converter
        )
        {
            return CreateBinding
            (
                source,
                sourcePropertyName,
                target,
                targetProperty,
                converter,
                mode:         BindingMode.Default
            );
        }

        public static BindingExpressionBase CreateBinding
        (
            object              source,
            string              sourcePropertyName,
            DependencyObject    target,
            DependencyProperty  targetProperty,
            BindingMode         mode
        )
        {
            return CreateBinding
            (
                source,
                sourcePropertyName,
                target,
                targetProperty,
                converter:      null,
                mode:           mode
            );
        }

        public static BindingExpressionBase CreateBinding
        (
            object              source,
            string              sourcePropertyName,
            DependencyObject    target,
            DependencyProperty  targetProperty,
            IValueConverter     converter,
            BindingMode         mode
        )
        {
            // The name becomes the Binding's Path, resolved against Source rather than the
            // target's DataContext because Source is set explicitly.
            var Binding       = new Binding( sourcePropertyName );
            Binding.Source    = source;
            Binding.Mode      = mode;
            // A null converter passes values through, subject only to WPF's default type
            // conversion.
            Binding.Converter = converter;

            // SetBinding replaces any local value on targetProperty and returns the live
            // expression, which callers can keep to update or clear the binding.
            return BindingOperations.SetBinding( target, targetProperty, Binding );
        }

        #endregion
    }
}
