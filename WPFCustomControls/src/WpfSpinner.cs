/*
 * Keeps a decimal Value inside Min and Max, at Precision decimal places, through WPF coercion.
 * Every set of Value passes through CoerceValue, and every change to Min, Max or Precision coerces
 * the current value again. The template's up and down buttons, found in OnApplyTemplate, step
 * Value by Scale and report mouse capture through IsMouseCaptured. A right-click sets Value to
 * zero. Scale and CanSpin are never constrained; they only size and gate each step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WPFCustomControls
{
    /// <summary>
    /// A small up/down spin control: its buttons (the template parts PART_Up and PART_Down) step
    /// Value by Scale, and every value it takes is clamped to Min and Max and rounded to
    /// Precision.
    /// </summary>
    [TemplatePart(Name = "PART_Up", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Down", Type = typeof(ButtonBase))]
    public class WpfSpinner : Control
    {
        #region Enums
        /// <summary>
        /// Zeroes is its only member and the property's default.
        /// </summary>
        public enum RightClickOnSpinnerBehaviorEnum
        {
            /// <summary>
            /// A right-click sets the value to zero, within the limits.
            /// </summary>
            Zeroes
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Binds two-way by default, so a binding on Value writes back the coerced result without
        /// naming a mode. Coercion keeps the requested value as the base value: setting 10 with Max
        /// 5 reads 5, and raising Max to 20 later brings back 10.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(WpfSpinner),
            new FrameworkPropertyMetadata(0M, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceValue));

        /// <summary>
        /// Defaults to the widest decimal limits, so an unset Min or Max adds no clamp.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(decimal), typeof(WpfSpinner),
            new PropertyMetadata(decimal.MinValue, HandleConstraintChanged));

        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(decimal), typeof(WpfSpinner),
            new PropertyMetadata(decimal.MaxValue, HandleConstraintChanged));

        /// <summary>
        /// Must lie between 0 and 28, the decimal places Math.Round accepts for a decimal; any
        /// other value makes coercion throw.
        /// </summary>
        public static readonly DependencyProperty PrecisionProperty = DependencyProperty.Register("Precision", typeof(int), typeof(WpfSpinner),
            new PropertyMetadata(0, HandleConstraintChanged));

        /// <summary>
        /// Changing Scale coerces nothing; it takes effect on the next step.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(decimal), typeof(WpfSpinner),
            new PropertyMetadata(1M));

        public static readonly DependencyProperty CanSpinProperty = DependencyProperty.Register("CanSpin", typeof(bool), typeof(WpfSpinner),
            new PropertyMetadata(true));

        /// <summary>
        /// True while an up or down button holds the mouse.
        /// </summary>
        public static new readonly DependencyProperty IsMouseCapturedProperty = DependencyProperty.Register("IsMouseCaptured", typeof(bool), typeof(WpfSpinner),
            new PropertyMetadata(false));

        public static readonly DependencyProperty RightClickOnSpinnerBehaviorProperty = DependencyProperty.Register("RightClickOnSpinnerBehavior",
            typeof(RightClickOnSpinnerBehaviorEnum), typeof(WpfSpinner), new PropertyMetadata(RightClickOnSpinnerBehaviorEnum.Zeroes));

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public decimal Min
        {
            get { return (decimal)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public decimal Max
        {
            get { return (decimal)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        /// <summary>
        /// The number of decimal places values are rounded to.
        /// </summary>
        public int Precision
        {
            get { return (int)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }

        /// <summary>
        /// The step of one spin.
        /// </summary>
        public decimal Scale
        {
            get { return (decimal)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public bool CanSpin
        {
            get { return (bool)GetValue(CanSpinProperty); }
            set { SetValue(CanSpinProperty, value); }
        }

        public new bool IsMouseCaptured
        {
            get { return (bool)GetValue(IsMouseCapturedProperty); }
            set { SetValue(IsMouseCapturedProperty, value); }
        }

        public RightClickOnSpinnerBehaviorEnum RightClickOnSpinnerBehavior
        {
            get { return (RightClickOnSpinnerBehaviorEnum)GetValue(RightClickOnSpinnerBehaviorProperty); }
            set { SetValue(RightClickOnSpinnerBehaviorProperty, value); }
        }
        #endregion

        static WpfSpinner()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(WpfSpinner), new FrameworkPropertyMetadata(typeof(WpfSpinner)));
        }

        #region Methods
        /// <summary>
        /// Clamps the value to the limits and rounds it to the number of decimal places; rounding
        /// comes first, so the result never leaves the limits. Example: 3.14159 within 0 and 3
        /// at precision 2 gives 3.
        /// </summary>
        public static decimal ConstrainValue(decimal value, decimal min, decimal max, int precision)
        {
            // AwayFromZero rounds midpoints outward: at precision 0, 2.5 gives 3 and -2.5 gives
            // -3, where the default rounding would give 2 and -2.
            decimal rounded = Math.Round(value, precision, MidpointRounding.AwayFromZero);
            return Math.Max(min, Math.Min(max, rounded));
        }

        /// <summary>
        /// Steps the value up by Scale, when the spinner can spin.
        /// </summary>
        public void Increment()
        {
            if (CanSpin)
            {
                // The sum goes through CoerceValue. With Max 3, a Value of 2.5 plus a Scale of 1
                // is 3.5, which is clamped to 3.
                Value += Scale;
            }
        }

        /// <summary>
        /// Steps the value down by Scale, when the spinner can spin.
        /// </summary>
        public void Decrement()
        {
            if (CanSpin)
            {
                // Coerced the same way. With Precision 0, 1 minus a Scale of 0.6 is 0.4, which
                // rounds to 0.
                Value -= Scale;
            }
        }
        #endregion

        #region Overrides
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If a template lacks a part, that direction simply has no button; Increment and
            // Decrement still work.
            HookButton(GetTemplateChild("PART_Up") as ButtonBase, HandleUpClick);
            HookButton(GetTemplateChild("PART_Down") as ButtonBase, HandleDownClick);
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            // The zero is coerced like any other value, so with Min 1 the value becomes 1. Marking
            // the event handled stops it from reaching ancestors' ordinary handlers.
            if (RightClickOnSpinnerBehavior == RightClickOnSpinnerBehaviorEnum.Zeroes)
            {
                Value = 0M;
                e.Handled = true;
            }
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Click steps the value, and the capture events make IsMouseCaptured follow whichever
        /// button holds the mouse.
        /// </summary>
        private void HookButton(ButtonBase button, RoutedEventHandler clickHandler)
        {
            if (button == null)
            {
                return;
            }
            button.Click += clickHandler;
            button.GotMouseCapture += HandleButtonGotMouseCapture;
            button.LostMouseCapture += HandleButtonLostMouseCapture;
        }

        private void HandleUpClick(object sender, RoutedEventArgs e)
        {
            Increment();
        }

        private void HandleDownClick(object sender, RoutedEventArgs e)
        {
            Decrement();
        }

        private void HandleButtonGotMouseCapture(object sender, MouseEventArgs e)
        {
            IsMouseCaptured = true;
        }

        private void HandleButtonLostMouseCapture(object sender, MouseEventArgs e)
        {
            IsMouseCaptured = false;
        }

        private static object CoerceValue(DependencyObject sender, object value)
        {
            // The callback is registered on WpfSpinner's own property, so the sender is always a
            // WpfSpinner.
            WpfSpinner spinner = (WpfSpinner)sender;
            return ConstrainValue((decimal)value, spinner.Min, spinner.Max, spinner.Precision);
        }

        private static void HandleConstraintChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Shared by Min, Max and Precision. It runs CoerceValue again on Value's base value,
            // so a limit that moves past the value pulls it along, and one that moves back
            // releases it.
            sender.CoerceValue(ValueProperty);
        }
        #endregion
    }
}
