/*
 * Lets the user pick a value mode for a ContextViewModel and manages a condition-builder window
 * for the Conditional mode. Assigning ViewModel runs through OnViewModelChanged to
 * HandleViewModelChanged, which moves the ModeChanged and query subscriptions from the old model
 * to the new one. After that, mode changes and visibility changes keep the button's visibility and
 * one shared ContextQueryBuilderWindow in step. Loaded and Unloaded bind and remove the model's
 * query handler. A static template selector maps each ValueMode to a resource whose key is the
 * mode's name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFCustomControls.Customization.ViewModel;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// UserControl that provides a means to pick one of

    /// <para>  - A literal value.</para>
    /// <para>  - An expression.</para>
    /// <para>  - A mathematical query.</para>
    /// <para>  - A set of conditions.</para>
    /// </summary>
    ///
    public partial class ContextView : UserControl
    {
        #region ViewModelProperty

        /// <summary>
        /// Identifies the <see cref="ViewModel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register
            (
                "ViewModel",
                typeof(ContextViewModel),
                typeof(ContextView),
                new PropertyMetadata(null, OnViewModelPropertyChanged)
            );

        /// <summary>
        /// Gets or sets the ViewModel used by this control.
        /// </summary>
        public ContextViewModel ViewModel
        {
            set { SetValue(ViewModelProperty, value); }
            get { return (ContextViewModel)GetValue(ViewModelProperty); }
        }

        /// <summary>
        /// Occurs when the <see cref="ViewModel"/> changes.
        /// </summary>
        public event DependencyPropertyChangedEventHandler ViewModelChanged;

        /// <summary>
        /// Called when ViewModel changes.
        /// </summary>
        protected virtual void OnViewModelChanged(DependencyPropertyChangedEventArgs e)
        {
            // The constructor subscribes HandleViewModelChanged to ViewModelChanged, so an
            // override that skips this call also skips the view's own rewiring of model handlers.
            CSharpUtilities.DelegateCaller.Call(ViewModelChanged, this, e);
        }

        private static void OnViewModelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered with owner type ContextView, so the sender is a
            // ContextView here.
            ContextView view = (ContextView)sender;
            view.OnViewModelChanged(e);
        }

        #endregion

        #region ConditionalButtonVisibilityProperty

        /// <summary>
        /// Identifies the <see cref="ConditionalButtonVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConditionalButtonVisibilityProperty =
            DependencyProperty.Register
            (
                "ConditionalButtonVisibility",
                typeof(Visibility),
                typeof(ContextView),
                new PropertyMetadata(Visibility.Hidden)
            );

        /// <summary>
        /// Reflects the visibility of the conditional button.
        /// </summary>
        public Visibility ConditionalButtonVisibility
        {
            set { SetValue(ConditionalButtonVisibilityProperty, value); }
            get { return (Visibility)GetValue(ConditionalButtonVisibilityProperty); }
        }

        #endregion

        #region Constructors

        static ContextView()
        {
            // A single selector instance is shared by every ContextView.
            Selector = new ValueModeTemplateSelector();
        }

        /// <summary>
        /// Instantiates a ContextView object.
        /// This constructor is used by Xaml.
        /// </summary>
        public ContextView()
        {
            // Subscribing before InitializeComponent means a ViewModel assigned while the XAML
            // loads still reaches HandleViewModelChanged.
            Loaded += HandleLoaded;
            Unloaded += HandleUnloaded;
            ViewModelChanged += HandleViewModelChanged;
            IsVisibleChanged += HandleIsVisibleChanged;

            InitializeComponent();

            // Bindings inside ContextViewControl then resolve against this control's own
            // properties, such as ViewModel and ConditionalButtonVisibility.
            ContextViewControl.DataContext = this;
        }

        #endregion

        #region Event Actions

        private void HandleViewModelChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldModel = e.OldValue as ContextViewModel;
            // Detaching the old model stops its mode changes from reaching this view after it is
            // replaced.
            if (oldModel != null)
            {
                oldModel.ModeChanged -= HandleModeChanged;
                oldModel.RemoveQueryEventHandler();
            }

            var newModel = e.NewValue as ContextViewModel;
            // When the new value is null, the button visibility keeps whatever value it last had.
            if (newModel != null)
            {
                newModel.ModeChanged += HandleModeChanged;
                newModel.BindQueryEventHandler();
                UpdateConditionalButtonVisibility();
            }
        }

        private void HandleLoaded(object sender, EventArgs e)
        {
            // This pairs with HandleUnloaded, so a view that is unloaded and loaded again binds
            // the query handler again.
            if (ViewModel != null)
            {
                ViewModel.BindQueryEventHandler();
            }
        }

        private void HandleUnloaded(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.RemoveQueryEventHandler();
            }
        }

        /// <summary>
        /// Provides access to the condition window.
        /// </summary>
        private ContextQueryBuilderWindow ConditionWindow { set; get; }

        /// <summary>
        /// Executes when the conditional button is clicked.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Parameter describing the event.</param>
        public void HandleConditionalButtonClick(object sender, EventArgs e)
        {
            OpenConditionWindow();
        }

        private void OpenConditionWindow()
        {
            // At most one window exists per view. Later calls only focus the open window until its
            // Closed handler clears the reference.
            if (null == ConditionWindow)
            {
                ConditionWindow = new ContextQueryBuilderWindow();
                // The resource string is used as a format with PropertyLabel as argument {0}.
                // FindResource throws if the key is not found, and ViewModel must be set before
                // this point.
                ConditionWindow.Title = string.Format((string)FindResource("ConditionWindowTitleFormat"), ViewModel.PropertyLabel);
                ConditionWindow.Closed += HandleConditionWindowClosed;
                // Making the containing window the owner ties the condition window to it.
                ConditionWindow.Owner = Window.GetWindow(this);
                ConditionWindow.TargetItem = ViewModel.TargetItem;
                ConditionWindow.Entry.Query = ViewModel.MultiContextQuery;
                ConditionWindow.Show();
            }

            // Focusing applies to both a newly shown window and one that was already open.
            ConditionWindow.Focus();
        }

        private void HandleModeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The order matters. The button is updated, then the window closes if the mode left
            // Conditional, then it opens if the mode is Conditional. For example, switching from
            // Conditional to Literal hides the button and closes the window. Switching to
            // Conditional while visible shows both.
            UpdateConditionalButtonVisibility();
            UpdateConditionWindow();

            if (IsVisible && ContextViewModel.ValueMode.Conditional == (ContextViewModel.ValueMode)ViewModel.Mode)
            {
                OpenConditionWindow();
            }
        }

        private void UpdateConditionalButtonVisibility()
        {
            // Mode is cast to ValueMode, so ViewModel must be non-null here.
            if (ContextViewModel.ValueMode.Conditional == (ContextViewModel.ValueMode)ViewModel.Mode)
            {
                ConditionalButtonVisibility = Visibility.Visible;
            }
            else
            {
                ConditionalButtonVisibility = Visibility.Hidden;
            }
        }

        private void UpdateConditionWindow()
        {
            //Close the window only if this view is not visible or
            //mode is not condition.
            if (null != ConditionWindow &&
                (!IsVisible || (ContextViewModel.ValueMode.Conditional != (ContextViewModel.ValueMode)ViewModel.Mode)))
            {
                // Closing raises Closed, and HandleConditionWindowClosed then sets ConditionWindow
                // to null.
                ConditionWindow.Close();
            }
        }

        private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming hidden closes the window. Becoming visible again does not reopen it, since
            // only HandleModeChanged opens it automatically.
            UpdateConditionWindow();
        }

        private void HandleConditionWindowClosed(object sender, EventArgs e)
        {
            // Clearing the reference lets the next OpenConditionWindow call build a fresh window.
            ConditionWindow = null;
        }

        #endregion

        #region Template Selector

        public static ValueModeTemplateSelector Selector { get; set; }

        public static ContextViewModel.ValueMode[] ValueModes
        {
            // Enum.GetValues returns every ValueMode member in ascending order of value, giving
            // the full list of choices.
            get { return (ContextViewModel.ValueMode[])Enum.GetValues(typeof(ContextViewModel.ValueMode)); }
        }

        /// <summary>
        /// DataTemplateSelector used on the choose context type
        /// </summary>
        public class ValueModeTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // Assumes the container is a FrameworkElement.
                FrameworkElement element = (FrameworkElement)container;
                // The template key is the item's ToString text; for example, ValueMode.Conditional
                // looks up "Conditional". FindResource searches up the element tree and then
                // application resources, and throws when nothing matches.
                return (DataTemplate)element.FindResource(item.ToString());
            }
        }

        #endregion
    }
}
