using System;
using System.Windows;
using CSharpUtilities;
using WPFCustomControls.Converters;
using MaxBindingOperations = CSharpUtilities.MaxBindingOperations;

namespace WPFCustomControls.ContextQueries
{
    /// <summary>
    /// Represents a context query.
    /// </summary>
    /// <example>
    /// If you have a ContextQuery that is overriding the Value property in order add more context dependent logic, then your logic must have a call to RefreshValue to get the Value addition applied to your context query. 
    /// <code>
    /// public class ActionItemIsCheckedContextQuery : ContextQuery
    ///  {        
    ///     .. omitted ..
    ///        public override void RefreshValue()
    ///        {
    ///            if (null != ActionItem)
    ///            {
    ///                Value = ActionItem.IsChecked();
    ///            }
    ///        }
    /// }
    /// </code>
    /// </example>
    public class ContextQuery : DependencyObject, ICloneable
    {
        #region Constructor
        /// <summary>
        /// Every query starts with Value true and a Label derived from its InternalName.
        /// </summary>
        public ContextQuery()
        {
            // Calls the virtual SharedInstance before any derived constructor body has run, so
            // overrides must not depend on derived instance state.
            InternalName = GetDefaultInternalName();

            // Label follows InternalName through the resource converter. Example:
            // "FooQuery.Instance" looks up key "FooQueryInstance", and if that key is absent the
            // label stays "FooQuery.Instance". Assigning InternalName later updates Label.
            MaxBindingOperations.CreateBinding(this, InternalNameProperty.Name, this, LabelProperty, sResourceKeyConverter);
        }
        #endregion

        #region Methods
        public virtual object Clone()
        {
            // Needs a public parameterless constructor. Shared subclasses with private
            // constructors override Clone, so they never reach this line.
            ContextQuery contextQuery = (ContextQuery)System.Activator.CreateInstance(this.GetType());
            contextQuery.CopyFrom(this);
            return contextQuery;
        }

        /// <summary>
        /// A null source or one that is not a ContextQuery leaves this instance unchanged.
        /// </summary>
        public virtual void CopyFrom(object source)
        {
            ContextQuery contextQuery = source as ContextQuery;

            if (null == contextQuery)
                return;

            // Copying InternalName also re-derives Label through the constructor's binding.
            InternalName = contextQuery.InternalName;
            Value = contextQuery.Value;
        }
        #endregion

        #region Properties
        public static readonly DependencyProperty InternalNameProperty = DependencyProperty.Register("InternalName", typeof(string), typeof(ContextQuery));

        /// <summary>
        /// Defaults to true, so a query that is never refreshed reports its tools as applicable.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(bool), typeof(ContextQuery), new PropertyMetadata(true));

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(ContextQuery));

        /// <summary>
        /// Gets or sets if this instance is shared among the application.
        /// </summary>
        public virtual bool SharedInstance
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Event raised when the context defining property changes.
        /// </summary>
        public virtual event EventHandler ContextDefinitionChanged;

        private string GetDefaultInternalName()
        {
            string internalName = GetType().Name;
            // Example: for a shared subclass named TweakUvwEnabledContextQuery, this returns
            // "TweakUvwEnabledContextQuery.Instance".
            if (SharedInstance)
            {
                internalName += ".Instance";
            }

            return internalName;
        }

        /// <summary>
        /// One converter instance serves every query's Label binding.
        /// </summary>
        private static readonly Converters.ResourceKeyConverter sResourceKeyConverter = new ResourceKeyConverter()
        {
            Resources = WPFCustomControlsResources.Resources
        };

        /// <summary>
        /// Used to uniquely identify this context query.
        /// </summary>
        public string InternalName
        {
            get
            {
                return (string)GetValue(InternalNameProperty);
            }
            set
            {
                SetValue(InternalNameProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the result of this context query.
        /// </summary>
        public bool Value
        {
            get
            {
                return (bool)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// UI label to show on this context query.
        /// </summary>
        public string Label
        {
            get
            {
                return (string)GetValue(LabelProperty);
            }
            set
            {
                SetValue(LabelProperty, value);
            }
        }
        #endregion

        #region Event Methods
        protected virtual void OnContextDefinitionChanged()
        {
            DelegateCaller.Call(ContextDefinitionChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// One overload for plain events and one for dependency property changes, so either kind
        /// can trigger the notification.
        /// </summary>
        protected void FireContextDefinitionChangedOnEvent(object sender, EventArgs e)
        {
            OnContextDefinitionChanged();
        }

        protected void FireContextDefinitionChangedOnEvent(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnContextDefinitionChanged();
        }
        #endregion

        #region Refresh Methods
        /// <summary>
        /// The base implementation leaves Value at its current value, which is true unless it was
        /// set or copied.
        /// </summary>
        public virtual void RefreshValue()
        {
        }
        #endregion

        #region Refresh Event Methods
        /// <summary>
        /// Overloads with event-handler signatures, so refreshing can be wired directly to plain or
        /// dependency property change events.
        /// </summary>
        public void RefreshValueOnEvent(object sender, EventArgs e)
        {
            RefreshValue();
        }

        public void RefreshValueOnEvent(object sender, DependencyPropertyChangedEventArgs e)
        {
            RefreshValue();
        }
        #endregion
    }
}
