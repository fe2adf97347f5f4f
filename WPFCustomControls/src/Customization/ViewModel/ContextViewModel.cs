using System;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using CSharpUtilities;
using WPFCustomControls.ContextQueries;

namespace WPFCustomControls.Customization.ViewModel
{
    /// <summary>
    /// The ViewModel to use for creating/updating a MultiConextQuery on a source reference item.
    /// </summary>
    public class ContextViewModel : DependencyObject
    {
        /// <summary>
        /// The different visibility modes for a ContextViewModel
        /// </summary>
        public enum ValueMode
        {
            Always,
            Never,
            Conditional
        }

        #region Construction/Destruction

        /// <summary>
        /// Default Contruction
        /// </summary>
        public ContextViewModel()
        {
            // The handler is subscribed before any Mode assignment, so the Mode set by the derived
            // constructors reaches UpdateTargetState. Mode's default is Always, so a default
            // constructor alone never raises it.
            ModeChanged += HandleModeChanged;
            // Every view model starts with an empty root query, so MultiContextQuery is never null
            // unless a caller overwrites it.
            MultiContextQuery = new MultiContextQuery() { Root = true};
        }

        /// <summary>
        /// Create a ViewModel using an already created binding.
        /// </summary>
        /// <param name="propertyLabel">The label to use to identify the property to be edited.</param>
        /// <param name="binding">An existing binding.</param>
        public ContextViewModel(string propertyLabel, ReverseBinding binding, ReverseBindingStorage storage): this()
        {
            PropertyLabel = propertyLabel;
            // CurrentBinding is set before Mode becomes Conditional. CreateBinding then sees the
            // same source and property and keeps the existing binding instead of rebuilding it.
            CurrentBinding = binding;
            TargetItem = binding.Target;
            TargetProperty = binding.TargetProperty;
            // This cast throws if the existing binding's source is not a MultiContextQuery.
            MultiContextQuery = (MultiContextQuery) binding.Source;
            Converter = binding.Converter;
            ReverseBindingStorage = storage;

            // Assigning Conditional raises ModeChanged, which stores the binding and attaches the
            // tooltip to the query label.
            Mode = ValueMode.Conditional;
        }

        /// <summary>
        /// Create a ViewModel using an existing target item and property.
        /// </summary>
        /// <param name="propertyLabel">The label to use to identify the property to be edited.</param>
        /// <param name="targetItem">Target item.</param>
        /// <param name="targetProperty">Target property.</param>
        public ContextViewModel(string propertyLabel, object targetItem, string targetProperty, IValueConverter converter, ReverseBindingStorage storage)
            :this()
        {
            PropertyLabel = propertyLabel;
            TargetItem = targetItem;
            TargetProperty = targetProperty;
            Converter = converter;
            ReverseBindingStorage = storage;
            MultiContextQuery = new MultiContextQuery() {Root = true};

            // If the property is missing or unreadable, Mode stays at its Always default without
            // raising a change, so no binding is created.
            PropertyInfo targetProp = TargetItem.GetType().GetProperty(targetProperty);
            if (null != targetProp && targetProp.CanRead)
            {
                object value = targetProp.GetValue(TargetItem, null);
                if (converter != null)
                {
                    // The current value is converted back to bool so the mode reflects the real
                    // target state. Example: a converter mapping Visible to true puts a visible
                    // item in Always.
                    value = converter.ConvertBack(value, typeof(bool), null, null);
                }
                
                // If the value or the converted value is not a bool, or is null, this unboxing
                // throws an InvalidCastException.
                if ((bool)value)
                {
                    // This assignment happens only when it differs from the Always default, so a
                    // value of true raises no change event and no binding is created here.
                    Mode = ValueMode.Always;
                }
                else
                {
                    Mode = ValueMode.Never;
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty ModeProperty
            = DependencyProperty.Register("Mode", typeof(ValueMode), typeof(ContextViewModel),
                                              new PropertyMetadata(ValueMode.Always, OnModePropertyChanged));
        /// <summary>
        /// The visibility mode for the ViewModel.
        /// 
        /// If this is Conditional, a MultiContextQuery must be assigned to both the TargetItem and TargetProperty properties.
        /// </summary>
        public ValueMode Mode
        {
            get { return (ValueMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// Signal sent when the Mode value changes
        /// </summary>
        public event DependencyPropertyChangedEventHandler ModeChanged;

        /// <summary>
        /// Called when the Mode value changes
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnModeChanged(DependencyPropertyChangedEventArgs e)
        {
            DelegateCaller.Call(ModeChanged, this, e);
        }

        /// <summary>
        /// This static callback forwards WPF's property change to the instance's virtual
        /// OnModeChanged, so subclasses and ModeChanged subscribers see every change.
        /// </summary>
        private static void OnModePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((ContextViewModel) sender).OnModeChanged(e);
        }


        /// <summary>
        /// Signal sent when content of query changes and UI likely needs to update.
        /// </summary>
        public event EventHandler ContextDefinitionChanged;

        /// <summary>
        /// Called the contents of the context query changes and UI likely needs to update.
        /// </summary>
        protected virtual void OnContextDefinitionChanged()
        {
            DelegateCaller.Call(ContextDefinitionChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty PropertyLabelProperty
            = DependencyProperty.Register("PropertyLabel", typeof(string), typeof(ContextViewModel));
        /// <summary>
        /// The label to use for the property name.
        /// </summary>
        public string PropertyLabel
        {
            get { return (string)GetValue(PropertyLabelProperty); }
            set { SetValue(PropertyLabelProperty, value); }
        }

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty TargetItemProperty
            = DependencyProperty.Register("TargetItem", typeof(object), typeof(ContextViewModel));
        /// <summary>
        /// The target item to be modified.
        /// </summary>
        public object TargetItem
        {
            get { return GetValue(TargetItemProperty); }
            set { SetValue(TargetItemProperty, value); }
        }

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty TargetPropertyProperty
            = DependencyProperty.Register("TargetProperty", typeof(string), typeof(ContextViewModel));
        /// <summary>
        /// The target property to be modified on the TargetItem.
        /// </summary>
        public string TargetProperty
        {
            get { return (string)GetValue(TargetPropertyProperty); }
            set { SetValue(TargetPropertyProperty, value); }
        }

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty MultiContextQueryProperty
            = DependencyProperty.Register("MultiContextQuery", typeof(MultiContextQuery), typeof(ContextViewModel));
        /// <summary>
        /// The MultiContextQuery to attach as the Source on the ContextBinding to control the visibility of the TargetItem/TargetProperty.
        /// 
        /// This is only used when Mode is set to ConditionalValueMode
        /// </summary>
        public MultiContextQuery MultiContextQuery
        {
            get { return (MultiContextQuery)GetValue(MultiContextQueryProperty); }
            set { SetValue(MultiContextQueryProperty, value); }
        }

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty ConverterProperty
            = DependencyProperty.Register("Converter", typeof(IValueConverter), typeof(ContextViewModel));
        /// <summary>
        /// The converter to use between the value provided by the Query and the TargetItem/TargetProperty to be updated.
        /// </summary>
        public IValueConverter Converter
        {
            get { return (IValueConverter)GetValue(ConverterProperty); }
            set { SetValue(ConverterProperty, value); }
        }

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty IntermediateValueProperty
            = DependencyProperty.Register("IntermediateValue", typeof(bool), typeof(ContextViewModel), new PropertyMetadata(true));
        /// <summary>
        /// The intermediate value for the ContextBinding
        /// </summary>
        public bool IntermediateValue
        {
            get { return (bool)GetValue(IntermediateValueProperty); }
            set { SetValue(IntermediateValueProperty, value); }
        }

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty ToolTipContentProperty
            = DependencyProperty.Register("ToolTipContent", typeof(string), typeof(ContextViewModel));
        /// <summary>
        /// The static version of the description in the MultiContextQuery to serve as the tooltip of the ContextViewModel
        /// </summary>
        public string ToolTipContent
        {
            get { return (string)GetValue(ToolTipContentProperty); }
            set { SetValue(ToolTipContentProperty, value); }
        }

        /// <summary>
        /// Retrieve/Store the current binding.
        /// </summary>
        public ReverseBinding CurrentBinding
        {
            get;
            set;
        }

        /// <summary>
        /// Retrieve/Store the binding (if any) being remembered.
        /// </summary>
        public ReverseBindingStorage ReverseBindingStorage
        {
            get;
            set;
        }

        #endregion

        #region Query Manipulations

        private void HandleModeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The target binding is switched first, then the tooltip is updated, so both reflect
            // the new Mode.
            UpdateTargetState();
            UpdateToolTip();
        }

        /// <summary>
        /// Update the view model to reflect the current state of the source item.
        /// </summary>
        public void UpdateTargetState()
        {
            switch (Mode)
            {
                case ValueMode.Always:
                    // The value is set before binding so the target immediately receives true
                    // rather than the previous value.
                    IntermediateValue = true;
                    CreateBinding(this, IntermediateValueProperty);
                    break;
                case ValueMode.Never:
                    IntermediateValue = false;
                    CreateBinding(this, IntermediateValueProperty);
                    break;
                case ValueMode.Conditional:
                    CreateBinding(MultiContextQuery, ContextQuery.ValueProperty);
                    // Only Conditional bindings are remembered. Always and Never bindings are
                    // removed from storage when CreateBinding replaces a stored binding.
                    if (ReverseBindingStorage != null)
                        ReverseBindingStorage.StoreBinding(CurrentBinding);
                    break;
            }
        }

        /// <summary>
        /// Bind the Query's ContextDefinitionChanged event.
        /// </summary>
        internal void BindQueryEventHandler()
        {
            // Removing the handler before adding it keeps repeated calls from subscribing twice,
            // which would raise ContextDefinitionChanged more than once.
            MultiContextQuery.ContextDefinitionChanged -= HandleQueryContextDefinitionChanged;
            MultiContextQuery.ContextDefinitionChanged += HandleQueryContextDefinitionChanged;
        }

        /// <summary>
        /// Remove the Query's ContextDefinitionChanged event.
        /// 
        /// This should ALWAYS be called before the instance is no longer needed or there will be problems!
        /// </summary>
        internal void RemoveQueryEventHandler()
        {
            // The query holds a reference to this view model through this handler, so skipping
            // this call keeps the view model alive and still notified.
            MultiContextQuery.ContextDefinitionChanged -= HandleQueryContextDefinitionChanged;
        }

        private void HandleQueryContextDefinitionChanged(object sender, EventArgs e)
        {
            OnContextDefinitionChanged();
        }

        /// <summary>
        /// Bind the unique TargetProperty to the some source.
        /// </summary>
        /// <param name="source">The source object.</param>
        /// <param name="sourceProperty">The property on the source object.</param>
        private void CreateBinding(DependencyObject source, DependencyProperty sourceProperty)
        {
            // Without a target there is nothing to bind. Note that this also leaves Always and
            // Never with no effect on the item.
            if (TargetItem == null || string.IsNullOrEmpty(TargetProperty))
                return;

            // If the binding already has this source and property, it is kept. Rebuilding it would
            // drop and recreate the stored reverse binding for no reason.
            if (CurrentBinding != null && CurrentBinding.Source == source && CurrentBinding.SourceProperty == sourceProperty.Name)
                return;

            if (CurrentBinding != null)
            {
                // The old binding is removed from storage before it is broken, so storage never
                // holds a dead binding.
                if (ReverseBindingStorage != null)
                    ReverseBindingStorage.RemoveBinding(CurrentBinding);
                CurrentBinding.BreakBinding();
                CurrentBinding = null;
            }

            CurrentBinding = ReverseBinding.CreateReverseBinding(source, sourceProperty.Name, TargetItem, TargetProperty, Converter);
        }

        /// <summary>
        /// Update the tool tip to reflect the query description that would be appropriate.
        /// </summary>
        private void UpdateToolTip()
        {
            if (ValueMode.Conditional == Mode)
            {
                // In Conditional mode the tooltip follows the query's live label. Other modes
                // clear the binding first, because a local set alone would not stop a later label
                // update from overwriting it.
                MaxBindingOperations.CreateBinding(MultiContextQuery, ContextQuery.LabelProperty.Name, this, ContextViewModel.ToolTipContentProperty);
            }
            else
            {
                BindingOperations.ClearBinding(this, ContextViewModel.ToolTipContentProperty);
                ToolTipContent = null;
            }
        }

        #endregion
    }
}
