/*
 * Builds boolean context queries for ribbon items. A composite query combines the values of child
 * queries, a script query evaluates a Maxscript expression to true or false, and a helper
 * reverse-binds queries to ribbon item properties and keeps them refreshed. The composite rebinds
 * its own Value whenever its child collection changes, and it rebuilds its label from the
 * children's labels. The helper ties leaf queries to the ribbon's HostEvent so each host event
 * re-evaluates them, while composites receive new values through their bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using CSharpUtilities;
using CSharpUtilities.Converters;
using Autodesk.Windows;
using Autodesk.Internal.Windows;
using ManagedServices;

namespace WPFCustomControls.ContextQueries
{
    /// <summary>
    /// Child queries written as content in XAML are added to Queries, so each one passes through
    /// HandleCollectionChanged like any runtime addition.
    /// </summary>
    [ContentProperty("Queries")]
    public class MultiContextQuery : ContextQuery
    {
        #region Constructor

        /// <summary>
        /// Queries is created before its handler is attached, so no child can be added unobserved.
        /// The Label binding is cleared so that the label is set only by UpdateLabel's direct
        /// assignments.
        /// </summary>
        public MultiContextQuery()
        {
            // init properties
            Queries = new ObservableCollection<ContextQuery>();

            // hookup events
            Queries.CollectionChanged += HandleCollectionChanged;
            // Both handlers are attached in the constructor, so later changes to FallbackValue or
            // Root on this instance always reach them.
            FallbackValueChanged += HandleFallbackValueChanged;
            RootChanged += HandleRootChanged;

            // clear label binding
            BindingOperations.ClearBinding(this, LabelProperty);
        }

        #endregion

        #region CopyFrom

        /// <summary>
        /// Copies the converter, fallback and root flag before adding children, so every rebuild
        /// that an addition triggers already uses the copied converter. Children are cloned, so the
        /// copy and the source never share a child query.
        /// </summary>
        public override void CopyFrom(object source)
        {
            base.CopyFrom(source);

            MultiContextQuery mcq = source as MultiContextQuery;
            if (mcq == null) return;

            Converter = mcq.Converter;
            FallbackValue = mcq.FallbackValue;
            Root = mcq.Root;

            // Each Add raises CollectionChanged, so a source with three children rebuilds the
            // binding and the label three times.
            foreach (ContextQuery cq in mcq.Queries)
            {
                Queries.Add((ContextQuery)cq.Clone());
            }
        }

        #endregion

        #region Queries Collection

        public ObservableCollection<ContextQuery> Queries { get; private set; }

        #endregion

        #region RefreshValue

        /// <summary>
        /// Only the children are re-evaluated. This query's own Value follows them through the
        /// binding made in BuildBinding.
        /// </summary>
        public override void RefreshValue()
        {
            foreach (ContextQuery cq in Queries)
            {
                cq.RefreshValue();
            }
        }

        #endregion

        #region Root DependencyProperty & event

        //..........................................................

        public static readonly DependencyProperty RootProperty = DependencyProperty.Register(
            "Root",
            typeof(bool),
            typeof(MultiContextQuery),
            new PropertyMetadata(
                false,
                OnRootPropertyChanged));

        /// <summary>
        /// Chooses the label format. A root composite shows its joined child labels bare, and a
        /// nested one wraps them in the parenthetical resource format.
        /// </summary>
        public bool Root
        {
            get { return (bool)GetValue(RootProperty); }
            set { SetValue(RootProperty, value); }
        }

        public event DependencyPropertyChangedEventHandler RootChanged;

        //..........................................................

        #endregion

        #region Converter DependencyProperty

        //..........................................................

        public static readonly DependencyProperty ConverterProperty = DependencyProperty.Register(
            "Converter",
            typeof(IMultiValueConverter),
            typeof(MultiContextQuery),
            new PropertyMetadata(
                new AndMultiValueConverter()));

        /// <summary>
        /// Read only when BuildBinding runs with two or more children. Setting it later does not
        /// rebuild an existing MultiBinding.
        /// </summary>
        public IMultiValueConverter Converter
        {
            get { return (IMultiValueConverter)GetValue(ConverterProperty); }
            set { SetValue(ConverterProperty, value); }
        }

        //..........................................................

        #endregion

        #region FallbackValue DependencyProperty & event

        //..........................................................

        public static readonly DependencyProperty FallbackValueProperty = DependencyProperty.Register(
            "FallbackValue",
            typeof(bool),
            typeof(MultiContextQuery),
            new PropertyMetadata(
                true,
                OnFallbackValuePropertyChanged));

        /// <summary>
        /// Becomes Value only while Queries is empty. The default is true, so an empty composite
        /// reports true.
        /// </summary>
        public bool FallbackValue
        {
            get { return (bool)GetValue(FallbackValueProperty); }
            set { SetValue(FallbackValueProperty, value); }
        }

        public event DependencyPropertyChangedEventHandler FallbackValueChanged;

        protected virtual void OnFallbackValueChanged(DependencyPropertyChangedEventArgs e)
        {
            DelegateCaller.Call(FallbackValueChanged, this, e);
        }

        private static void OnFallbackValuePropertyChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            MultiContextQuery msc = sender as MultiContextQuery;
            if (msc != null)
                msc.OnFallbackValueChanged(e);
        }

        //..........................................................

        #endregion

        #region Event Handlers

        //..........................................................

        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Move lists the same item in both OldItems and NewItems, and it stays in the
            // collection, so it is skipped and keeps its single subscription. A Replace
            // unsubscribes the old child and subscribes the new one.
            if (e.OldItems != null &&
                NotifyCollectionChangedAction.Move != e.Action)
            {
                foreach (object item in e.OldItems)
                {
                    ContextQuery cq = (ContextQuery)item;
                    cq.ContextDefinitionChanged -= this.FireContextDefinitionChangedOnEvent;
                }
            }

            // Forwarding each child's ContextDefinitionChanged lets a definition change anywhere
            // in a nested tree bubble up through every enclosing composite.
            if (e.NewItems != null &&
                NotifyCollectionChangedAction.Move != e.Action)
            {
                foreach (object item in e.NewItems)
                {
                    ContextQuery cq = (ContextQuery)item;
                    cq.ContextDefinitionChanged += this.FireContextDefinitionChangedOnEvent;
                }
            }

            // rebuild binding
            BuildBinding();

            // update label
            UpdateLabel();

            // call ContextDefinitionChanged
            OnContextDefinitionChanged();
        }

        /// <summary>
        /// With children present, Value is bound and must not be overwritten here, so the fallback
        /// only applies to an empty collection.
        /// </summary>
        private void HandleFallbackValueChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Queries.Count == 0)
                Value = FallbackValue;
        }

        private void OnRootChanged(DependencyPropertyChangedEventArgs e)
        {
            DelegateCaller.Call(RootChanged, this, e);
        }

        private static void OnRootPropertyChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            MultiContextQuery msc = sender as MultiContextQuery;
            if (msc != null)
                msc.OnRootChanged(e);
        }

        /// <summary>
        /// Root only changes the label format, so the Value binding is left as it is.
        /// </summary>
        private void HandleRootChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateLabel();
        }

        //..........................................................

        #endregion

        #region BuildBinding & UpdateLabel

        //..........................................................

        private void BuildBinding()
        {
            // Removes the previous binding first, so a child that is no longer in the collection
            // stops driving Value.
            BindingOperations.ClearBinding(this, ContextQuery.ValueProperty);

            // Zero children means Value = FallbackValue, true by default.
            if (Queries.Count == 0)
            {
                Value = FallbackValue;
            }
            else if (1 == Queries.Count)
            {
                // With exactly one child, Value binds straight to that child's Value and the
                // converter is bypassed. The child is refreshed first so the first value
                // transferred is current.
                ContextQuery only = Queries.First();
                only.RefreshValue();
                MaxBindingOperations.CreateBinding(
                    only,
                    ValueProperty.Name,
                    this,
                    ValueProperty);
            }
            else
            {
                // With two or more children, their Values are combined by Converter. Each child is
                // refreshed before its binding is added, so the combined result starts from
                // current values.
                MultiBinding mb = new MultiBinding();
                mb.Converter = Converter;

                foreach (ContextQuery query in Queries)
                {
                    query.RefreshValue();
                    Binding b = new Binding(ContextQuery.ValueProperty.Name);
                    b.Source = query;
                    mb.Bindings.Add(b);
                }

                BindingOperations.SetBinding(this, ContextQuery.ValueProperty, mb);
            }
        }

        /// <summary>
        /// Children with null or empty labels are skipped. For example, labels "A", "" and "B"
        /// yield the two entries "A" and "B".
        /// </summary>
        private void UpdateLabel()
        {
            List<string> labels = new List<string>();

            foreach (ContextQuery query in Queries)
            {
                if (!String.IsNullOrEmpty(query.Label))
                    labels.Add(query.Label);
            }

            // With no labels the label is empty, and with one label it is shown unchanged,
            // whatever Root is.
            if (0 == labels.Count)
            {
                Label = String.Empty;
            }
            else if (1 == labels.Count)
            {
                Label = labels[0];
            }
            else
            {
                // With labels "A" and "B", a root composite gets the joined text, and a nested one
                // gets that text passed through the resource format string.
                if (Root)
                {
                    Label = JoinLabels(labels);
                }
                else
                {
                    Label = String.Format(
                        WPFCustomControlsResources.Resources["MultiContextQueryParentheticalFormat"].ToString(),
                        JoinLabels(labels));
                }
            }
        }

        private string JoinLabels(List<string> labels)
        {
            // The separator resource is looked up under the converter's type name, so the default
            // converter uses the key "AndMultiValueConverter". An empty result falls back to a
            // single space.
            string separator = WPFCustomControlsResources.Resources[this.Converter.GetType().Name].ToString();
            if (String.IsNullOrEmpty(separator))
                separator = " ";

            return CSharpUtilities.StringUtilities.Join(separator, labels);
        }

        //..........................................................

        #endregion
    }

    /// <summary>
    /// A leaf query whose Value is the boolean result of running its Maxscript text.
    /// </summary>
    public class MaxscriptContextQuery : ContextQuery
    {
        #region Constructor

        /// <summary>
        /// Every Maxscript change first announces the definition change and then re-evaluates, in
        /// that order of subscription.
        /// </summary>
        public MaxscriptContextQuery()
        {
            // hookup events that both rebuild its query value and fire ContextDefinitionChanged
            this.MaxscriptChanged += this.FireContextDefinitionChangedOnEvent;
            this.MaxscriptChanged += this.RefreshValueOnEvent;
        }

        #endregion

        #region CopyFrom

        public override void CopyFrom(object source)
        {
            base.CopyFrom(source);

            MaxscriptContextQuery mcq = source as MaxscriptContextQuery;
            if (mcq == null) return;

            Maxscript = mcq.Maxscript;
        }

        #endregion

        #region Maxscript DependencyProperty & Event

        //..........................................................

        public static readonly DependencyProperty MaxscriptProperty
            = DependencyProperty.Register(
                "Maxscript",
                typeof(string),
                typeof(MaxscriptContextQuery),
                new PropertyMetadata(OnMaxscriptPropertyChanged));

        public string Maxscript
        {
            get { return (string)GetValue(MaxscriptProperty); }
            set { SetValue(MaxscriptProperty, value); }
        }

        //..........................................................

        #endregion

        #region RefreshValue

        public override void RefreshValue()
        {
            // guard against null values - the result of unbinding a query
            if (null != Maxscript)
            {
                // The script runs on each refresh, so every host event or rebind re-executes it.
                Value = MaxscriptSDK.ExecuteBooleanMaxscriptQuery(Maxscript);
            }
            else
            {
                // A null script yields false instead of being executed.
                Value = false;
            }
        }

        #endregion

        #region MaxscriptChanged Event

        //..........................................................

        public event DependencyPropertyChangedEventHandler MaxscriptChanged;

        protected void OnMaxscriptChanged(DependencyPropertyChangedEventArgs e)
        {
            DelegateCaller.Call(MaxscriptChanged, this, e);
        }

        /// <summary>
        /// Raised through the dependency property callback, so it fires only when the stored value
        /// actually changes.
        /// </summary>
        private static void OnMaxscriptPropertyChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs args)
        {
            MaxscriptContextQuery msc = sender as MaxscriptContextQuery;
            if (msc != null)
                msc.OnMaxscriptChanged(args);
        }

        //..........................................................

        #endregion
    }

    /// <summary>
    /// Single shared instance that links queries to ribbon item properties and manages their
    /// refresh subscriptions.
    /// </summary>
    public class RibbonContextHelper
    {
        #region Singleton

        internal static RibbonContextHelper Instance { get { return sInstance; } }
        private static readonly RibbonContextHelper sInstance = new RibbonContextHelper();

        #endregion

        #region Context query methods

        /// <summary>
        /// Creates an empty composite and reverse-binds its Value to the named property of item.
        /// With no children, the value it pushes starts as FallbackValue.
        /// </summary>
        internal MultiContextQuery BuildMultiContextQuery(object item, string itemPropertyName, string bindingKey)
        {
            MultiContextQuery query = new MultiContextQuery();
            ReverseBinding.CreateReverseBinding(query, ContextQuery.ValueProperty.Name, item, itemPropertyName);

            return query;
        }

        /// <summary>
        /// Assumes the ribbon is a MaxRibbonControl, because the cast throws otherwise. Any
        /// existing reverse binding for item and property is reused. Without one, the view model
        /// starts from item, property and converter, and the converter is used only in that case.
        /// </summary>
        internal Customization.ViewModel.ContextViewModel BuildContextViewModel(
            object item,
            string propertyName,
            string label,
            IValueConverter converter)
        {
            MaxRibbonControl mrc = (MaxRibbonControl)Autodesk.Windows.ComponentManager.Ribbon;
            ReverseBinding rb = mrc.ReverseBindingStorage.FetchBinding(item, propertyName);
            if (rb == null)
            {
                // not yet bound
                // - make a default binding starting with item and extend from there
                return new Customization.ViewModel.ContextViewModel(label, item, propertyName, converter, mrc.ReverseBindingStorage);
            }
            else
            {
                // already bound
                // - just use that
                return new Customization.ViewModel.ContextViewModel(label, rb, mrc.ReverseBindingStorage);
            }
        }

        /// <summary>
        /// Enabled, visible and available view models differ only in the item property they target,
        /// and each passes no converter.
        /// </summary>
        internal Customization.ViewModel.ContextViewModel GetEnabledContextViewModel(object item, string label)
        {
            return BuildContextViewModel(
                item,
                RibbonItem.IsEnabledPropertyName,
                label,
                null);
        }

        internal Customization.ViewModel.ContextViewModel GetVisibleContextViewModel(object item, string label)
        {
            return BuildContextViewModel(
                item,
                RibbonItem.IsVisiblePropertyName,
                label,
                null);
        }

        internal Customization.ViewModel.ContextViewModel GetAvailableContextViewModel(object item, string label)
        {
            return BuildContextViewModel(
                item,
                MaxModelingRibbonPanel.IsAvailablePropertyName,
                label,
                null);
        }
        #endregion

        #region Refresh Handling

        /// <summary>
        /// Detaching first keeps repeated calls from subscribing the same query more than once.
        /// </summary>
        internal void AttachRefreshEventHandler(ContextQuery query)
        {
            DetachRefreshEventHandler(query);
            ComponentManager.Ribbon.HostEvent += query.RefreshValueOnEvent;
        }

        internal void DetachRefreshEventHandler(ContextQuery query)
        {
            ComponentManager.Ribbon.HostEvent -= query.RefreshValueOnEvent;
        }

        #endregion

        #region CUI Serialization

        /// <summary>
        /// A null binding is ignored.
        /// </summary>
        internal void RestoreBinding(ReverseBinding binding)
        {
            if (binding == null)
                return;

            // Any exception is caught and dropped, so the caller gets no error and the steps after
            // the failing one are skipped. For example, if EstablishBinding throws, the binding is
            // neither stored nor refreshed.
            try
            {
                binding.EstablishBinding();

                // Register this new binding with the lookup
                MaxRibbonControl mrc = (MaxRibbonControl)Autodesk.Windows.ComponentManager.Ribbon;
                mrc.ReverseBindingStorage.StoreBinding(binding);

                // Only a ContextQuery source gets refresh handlers and an initial evaluation,
                // which pushes its value through the new binding straight away.
                ContextQuery query = binding.Source as ContextQuery;
                if (query != null)
                {
                    AttachAllRefreshHandlers(query);
                    query.RefreshValue();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Walks composite trees recursively and subscribes only the leaves. A composite with no
        /// children attaches nothing.
        /// </summary>
        internal void AttachAllRefreshHandlers(ContextQuery query)
        {
            MultiContextQuery mcq = query as MultiContextQuery;
            if (mcq != null)
            {
                foreach (ContextQuery cq in mcq.Queries)
                {
                    AttachAllRefreshHandlers(cq);
                }
            }
            else
            {
                // A composite's own RefreshValue only refreshes its children, so subscribing the
                // leaves is enough to keep the whole tree current.
                AttachRefreshEventHandler(query);
            }
        }

        #endregion

        #region Constructor

        private RibbonContextHelper()
        {
        }

        #endregion
    }

    /// <summary>
    /// Shared query that is true when the object current in the modifier panel has soft selection
    /// turned on.
    /// </summary>
    public class SoftSelectionEnabledContextQuery : SharedMaxscriptContextQuery
    {
        #region Singleton

        public static SoftSelectionEnabledContextQuery Instance { get { return sInstance; } }
        private static readonly SoftSelectionEnabledContextQuery sInstance = new SoftSelectionEnabledContextQuery();

        private SoftSelectionEnabledContextQuery()
        {
            // The script yields false when no current object is defined, so it does not read
            // useSoftSel from an undefined object.
            Maxscript = "obj = Modpanel.getcurrentObject(); if undefined != obj then obj.useSoftSel else false";
        }

        #endregion
    }
}
