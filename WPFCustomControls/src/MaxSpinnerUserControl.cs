/*
 * WPF control that pairs a text box with a spinner and parses typed text into the spinner's value.
 * A DoublePrecisionFormatter resource, whose precision this control sets, defines how that value
 * reads as text. IsShowingEditBox shows or hides the box and its column, and ShouldRefresh follows
 * the control's visibility. While the box has focus, accelerators are switched off and the
 * focus-time text is kept; Return or leaving the box applies the text, Escape restores the kept
 * text, and Up and Down step the spinner. Applying accepts an absolute number or an 'r'-prefixed
 * relative change, and any other text reverts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using CSharpUtilities;
using ManagedServices;

namespace WPFCustomControls
{
    public partial class MaxSpinnerUserControl : UserControl
    {
        #region Dependency Properties

        private event EventHandler<EventArgs> mIsShowingEditBoxChanged;
        public event EventHandler<EventArgs> IsShowingEditBoxChanged
        {
            add { mIsShowingEditBoxChanged += value; }
            remove { mIsShowingEditBoxChanged -= value; }
        }
        protected void OnIsShowingEditBoxChanged(EventArgs args)
        {
            // Without the edit box only the spinner is left, in its own auto-sized column.
            this.mTextBoxBorder.Visibility = this.IsShowingEditBox ? Visibility.Visible : Visibility.Collapsed;
            // A star width gives the box all the space the other columns leave, while Auto lets
            // the collapsed column shrink to nothing.
            this.mTextBoxColumnDefinition.Width = this.IsShowingEditBox ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
            DelegateCaller.Call(mIsShowingEditBoxChanged, this, args);
        }

        /// <summary>
        /// The default is true and the callback runs only on a change, so OnIsShowingEditBoxChanged
        /// first runs when the value moves away from true.
        /// </summary>
        public static readonly DependencyProperty IsShowingEditBoxProperty = 
            DependencyProperty.Register("IsShowingEditBox", typeof(bool), typeof(MaxSpinnerUserControl),
            new FrameworkPropertyMetadata(true, new PropertyChangedCallback(IsShowingEditBoxPropertyChanged))
            );


        public bool IsShowingEditBox
        {
            get { return (bool)GetValue(IsShowingEditBoxProperty); }
            set { SetValue(IsShowingEditBoxProperty, value); }
        }

        /// <summary>
        /// SpinnerSettings.GetPrecision() is read once, when the type is initialized, so later
        /// changes to that setting do not alter this default.
        /// </summary>
        public static readonly DependencyProperty PrecisionProperty =
            DependencyProperty.Register("Precision", typeof(int), typeof(MaxSpinnerUserControl),
            new FrameworkPropertyMetadata(SpinnerSettings.GetPrecision(), new PropertyChangedCallback(PrecisionPropertyChanged))
            );

        public int Precision
        {
            get { return (int)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }

        /// <summary>
        /// Has no change callback; this control only writes it from HandleIsVisibleChanged, and any
        /// reaction is left to code that reads or binds it.
        /// </summary>
        public static readonly DependencyProperty ShouldRefreshProperty =
            DependencyProperty.Register("ShouldRefresh", typeof(bool), typeof(MaxSpinnerUserControl),
            new FrameworkPropertyMetadata(false)
            );

        public bool ShouldRefresh
        {
            get { return (bool)GetValue(ShouldRefreshProperty); }
            set { SetValue(ShouldRefreshProperty, value); }
        }
        #endregion

        private event EventHandler<EventArgs> mPrecisionChanged;
        public event EventHandler<EventArgs> PrecisionChanged
        {
            add { mPrecisionChanged += value; }
            remove { mPrecisionChanged -= value; }
        }
        /// <summary>
        /// Derived overrides must call the base method, or the formatter keeps its old precision
        /// and PrecisionChanged is not raised.
        /// </summary>
        protected virtual void OnPrecisionChanged(EventArgs args)
        {
            this.UpdateConverterPrecision();
            
            DelegateCaller.Call(mPrecisionChanged, this, args);
        }

        /// <summary>
        /// Text at the moment the box gained focus, used as the target for Escape and failed
        /// parsing; it is null while the box is unfocused.
        /// </summary>
        private string PreviousText { get; set; }

        /// <summary>
        /// Records whether accelerators were on when focus arrived, so leaving the box re-enables
        /// them only if they had been on before.
        /// </summary>
        private bool AcceleratorsWereOn { get; set; }
        #region private methods
        private static void PrecisionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            MaxSpinnerUserControl spnr = sender as MaxSpinnerUserControl;
            if (null != spnr)
            {
                spnr.OnPrecisionChanged(EventArgs.Empty);
            }
        }

        private static void IsShowingEditBoxPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            MaxSpinnerUserControl spnr = sender as MaxSpinnerUserControl;
            if (null != spnr)
            {
                spnr.OnIsShowingEditBoxChanged(EventArgs.Empty);
            }
        }
        
        private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // True when the control becomes visible and false when it is hidden, so ShouldRefresh
            // mirrors IsVisible from the first change on.
            this.ShouldRefresh = (bool)e.NewValue;
        }

        #endregion

        #region private controls event handling

        private void HandleTextBoxFocusChange(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Gaining focus; any other focus change that reaches this handler is treated as
            // leaving the box.
            if (e.NewFocus == this.mTextBox)
            {
                AcceleratorsWereOn = AppSDK.AcceleratorsEnabled();
                AppSDK.DisableAccelerators();
                this.mTextBox.SelectAll();
                this.PreviousText = this.mTextBox.Text;
                return;
            }
            
            // The text is applied before PreviousText is cleared, because RevertToPreviousValue
            // inside ApplyText still needs it.
            this.ApplyText();
            if (this.AcceleratorsWereOn)
            {
                AppSDK.EnableAccelerators();
            }
            this.PreviousText = null;
        }

        private void HandleKeyboardInput(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)
            {
                this.ApplyText();
                this.mTextBox.SelectAll();
                // The committed value has reached the item through the spinner's binding.
                MaxWpfRibbonSpinner item = this.DataContext as MaxWpfRibbonSpinner;
                // Only a MaxWpfRibbonSpinner data context is told about the commit; with any other
                // data context the value still changes but no edit-enter runs.
                if (null != item)
                {
                    item.RunEditEnter(item.Value);
                }
            }
            else if (Key.Up == e.Key)
            {
                // Stepping acts on the spinner value directly and does not parse the box text
                // first.
                this.mSpinner.Increment();
                this.mTextBox.SelectAll();
            }
            else if (Key.Down == e.Key)
            {
                this.mSpinner.Decrement();
                this.mTextBox.SelectAll();
            }
            else if (Key.Escape == e.Key)
            {
                // Only the focus-time text comes back here; the spinner value changes when that
                // text is applied on Return or on leaving the box.
                this.mTextBox.SetCurrentValue(TextBox.TextProperty, this.PreviousText);
                this.mTextBox.SelectAll();
            }
        }

        private void ApplyText()
        {
            bool success = this.TryText();
            if (false == success)
            {
                this.RevertToPreviousValue();
            }
            // Reading the binding source back into the box replaces raw typing such as 'r5' with
            // the value it produced.
            BindingExpression exp = this.mTextBox.GetBindingExpression(TextBox.TextProperty);
            if (null != exp)
            {
                exp.UpdateTarget();
            }
        }

        /// <summary>
        /// An absolute number is tried first, using decimal.TryParse with the current culture; text
        /// that still shows the value as formatted leaves it unrounded. Failing that, an "r" prefix
        /// means a relative change. Null, empty or other text returns false, which makes the caller
        /// revert.
        /// </summary>
        private bool TryText()
        {
            bool status = false;
            decimal temp = new decimal();
            if (decimal.TryParse(this.mTextBox.Text, out temp))
            {
                DoublePrecisionFormatter formatter = (DoublePrecisionFormatter)this.FindResource("DoubleConverter");
                if (this.mTextBox.Text != (string)formatter.Convert(this.mSpinner.Value, typeof(string), null, null))
                {
                    this.mSpinner.Value = temp;
                }
                status = true;
            }
            else if (!string.IsNullOrEmpty(this.mTextBox.Text))
            {
                // Lower-casing also accepts 'R', and trimming drops surrounding spaces before the
                // prefix test; text made only of whitespace ends here as false.
                string newValue = this.mTextBox.Text.ToLower().Trim();
                if (newValue.Length > 0 && 'r' == newValue[0])
                {
                    status = this.CalculateRelativeChange(newValue);
                }
                else
                {
                    status = false;
                }
            }
            return status;
        }

        protected virtual void RevertToPreviousValue()
        {
            // SetCurrentValue changes the text without removing the box's Text binding, so the
            // later UpdateTarget in ApplyText still works.
            this.mTextBox.SetCurrentValue(TextBox.TextProperty, this.PreviousText);
        }

        private bool CalculateRelativeChange(string aVal)
        {
            // For example, 'r-2.5' leaves '-2.5' and lowers the value by 2.5, while a bare 'r'
            // leaves an empty string that fails to parse.
            string trimmed = aVal.Substring(1);
            decimal change = new decimal();
            if (decimal.TryParse(trimmed, out change))
            {
                this.mSpinner.Value += change;
                return true;
            }
            else
            {
                return false;
            }
        }
        private void UpdateConverterPrecision()
        {
            // The formatter is looked up by key on each call, and FindResource throws if no
            // resource with that key is in scope.
            DoublePrecisionFormatter formatter = (DoublePrecisionFormatter)this.FindResource("DoubleConverter");
            formatter.Precision = this.Precision;
        }
	
        private void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking selects the whole value rather than a single word.
            this.mTextBox.SelectAll();
        }
        #endregion

        public MaxSpinnerUserControl()
        {
            this.InitializeComponent();
            this.IsVisibleChanged += HandleIsVisibleChanged;
            // Property callbacks do not fire for the default Precision, so this call gives the
            // formatter its first value; it runs after InitializeComponent has loaded the
            // control's XAML content.
            this.UpdateConverterPrecision();
        }

    }
}
