using System;
using System.Windows;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Data;
using System.Globalization;
using Autodesk.Private.Windows;

namespace WPFCustomControls
{
    /// <summary>
    /// A 'reverse' binding is one where updates to the source dependency property update the target property.
    /// This class allows you to specify a target property by path (just like RelativeSource binding in .XAML)
    /// without requiring a named object to serve as the target.
    /// </summary>
    public class ReverseBinding : IDisposable
    {

        /// <summary>
        /// Used only while Target is not an IRibbonContentUid; lets ResolveTargetByUid find the
        /// target later.
        /// </summary>
        private string mTargetUid;
        public static ReverseBinding CreateReverseBinding(DependencyObject source, string sourceProperty,
            object target, string targetProperty)
        {
            // Without a converter the raw source value is assigned, so its type must match the
            // target property or the update is silently dropped.
            return ReverseBinding.CreateReverseBinding(source, sourceProperty, target, targetProperty,
                null);
        }

        /// <summary>
        /// Creates a new reverse binding.
        /// </summary>
        /// <param name="source">The source dependency object</param>
        /// <param name="sourceProperty">Name of source property</param>
        /// <param name="target">Target object</param>
        /// <param name="targetProperty">THe name of the property to update on the <paramref name="target"/> object</param>
        /// <param name="converter">Value converter to convert from input value of the source property to the data type
        /// expected by the target property. May be null</param>
        /// <returns></returns>
        public static ReverseBinding CreateReverseBinding(DependencyObject source, string sourceProperty, 
            object target, string targetProperty, IValueConverter converter)
        {
            ReverseBinding retval = new ReverseBinding()
            {
                Source = source,
                SourceProperty = sourceProperty,
                Target = target,
                TargetProperty = targetProperty,
                Converter = converter
            };
            // Subscribes to the source and pushes its current value into the target right away.
            retval.EstablishBinding();
            return retval;
        }


        public ReverseBinding()
        {
            // Fresh per instance, so two bindings between the same objects still get distinct
            // dictionary keys.
            this.Key = Guid.NewGuid();
        }

        #region IDisposable Members

        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region "Required Properties for Binding"

        /// <summary>
        /// Source object that will be driving changes. Changes in the value of the <see cref="SourceProperty"/>
        /// property will update the <see cref="TargetProperty"/>
        /// </summary>
        public DependencyObject Source { get; set; }

        /// <summary>
        /// Name of the dependency property on the source object.
        /// </summary>
        public string SourceProperty { get; set; }


        /// <summary>
        /// Object that will receive updates.
        /// </summary>
        public object Target { get; set; }


        /// <summary>
        /// UID of the target object.
        /// </summary>
        public string TargetUid
        {
            get 
            {
                // Ribbon content carries its own UID. A UID set before Target is assigned is kept
                // in the field and is hidden once an IRibbonContentUid target is assigned.
                if (Target is IRibbonContentUid)
                {
                    return ((IRibbonContentUid)Target).UID;
                }
                else
                {
                    return this.mTargetUid;
                }
                
            }
            set
            {
                IRibbonContentUid contentTarget = Target as IRibbonContentUid;
                if (contentTarget != null)
                {
                    contentTarget.UID = value;
                }
                else
                {
                    this.mTargetUid = value;
                }
            }
        }

        /// <summary>
        /// Name of the property on the target object that will be updated based on the value of the source object.
        /// </summary>
        public string TargetProperty { get; set; }

        /// <summary>
        /// Value converter that will be invoked when the source value of the <see cref="SourceProperty"/>
        /// changes, allowing the source to convert to the correct data type for the target proeprty. May be null.
        /// </summary>
        public IValueConverter Converter { get; set; }

        #endregion

        /// <summary>
        /// Given all parameters have been set up properly, initializes a binding for monitoring changes and updating
        /// the target property.
        /// </summary>
        public void EstablishBinding()
        {
            // Must run first: Target may be null until the UID is resolved, and Target.GetType()
            // below throws on null, as does a null Source.
            ResolveTargetByUid();
            // monitor value changes on source property
            this.SourcePropertyDescriptor = DependencyPropertyDescriptor.FromName(this.SourceProperty, this.Source.GetType(),
                this.Source.GetType());
            // FromName returns null when SourceProperty is not a dependency property of the source
            // type, which makes this line throw. Call EstablishBinding once: a second call adds a
            // second subscription that BreakBinding cannot remove.
            this.SourcePropertyDescriptor.AddValueChanged(this.Source, HandlePropertyValueChanged);

            // look up the target property
            this.TargetPropertyInfo = this.Target.GetType().GetProperty(TargetProperty);

            // initialize the target property with the value it should have based on current source property value
            ApplyCurrentValue();
        }

        /// <summary>
        /// Breaks any binding.
        /// </summary>
        public void BreakBinding()
        {
            if (this.SourcePropertyDescriptor != null)
            {
                this.SourcePropertyDescriptor.RemoveValueChanged(this.Source, HandlePropertyValueChanged);
                this.SourcePropertyDescriptor = null; // maka sure it can't fire again
            }
        }


        /// <summary>
        /// Only runs when no Target is set. The stored UID must parse as a Guid, and the cast
        /// throws if the ribbon is not a MaxRibbonControl.
        /// </summary>
        public void ResolveTargetByUid()
        {
            if (Target == null && !string.IsNullOrEmpty(mTargetUid))
            {
                MaxRibbonControl ribbon = (MaxRibbonControl)Autodesk.Windows.ComponentManager.Ribbon;
                this.Target = ribbon.FindItemByUid(new Guid(this.mTargetUid));
            }
        }

        /// <summary>
        /// Key to use for dictionary lookups.
        /// </summary>
        public Guid Key { get; set; }


        
        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">TRUE to release managed and unmanaged resources; FALSE to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Must come before Source is cleared, because removal needs the same Source instance
            // the handler was added to.
            BreakBinding();
            Source = null;
            Target = null;
            Converter = null;
        }

        private DependencyPropertyDescriptor SourcePropertyDescriptor { get; set; }
        private PropertyInfo TargetPropertyInfo { get; set; }

        private void HandlePropertyValueChanged(object sender, EventArgs e)
        {
            ApplyCurrentValue();
        }

        private void ApplyCurrentValue()
        {
            if (Target != null && TargetPropertyInfo != null)
            {
                // Conversion or assignment failures are swallowed and the target keeps its
                // previous value.
                try
                {
                    object newValue = Source.GetValue(SourcePropertyDescriptor.DependencyProperty);
                    if (Converter != null)
                    {
                        // The converter always gets a null parameter and the current culture.
                        newValue = Converter.Convert(newValue, TargetPropertyInfo.PropertyType, null, CultureInfo.CurrentCulture);
                    }
                    TargetPropertyInfo.SetValue(Target, newValue, null);
                }
                catch(Exception)
                {
                }
            }
        }
    }
}
