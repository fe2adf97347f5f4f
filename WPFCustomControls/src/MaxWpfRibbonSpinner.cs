/*
 * Binds a numeric ribbon spinner to a script callback. Value is constrained by Min, Max and
 * Precision through WpfSpinner.ConstrainValue, and each change raises ValueChanged and pushes the
 * value to the callback. Pushes are merged into one dispatcher operation at Loaded priority that
 * sends whatever Value holds when it runs. Reads from the script are skipped while such a push is
 * pending and are applied with pushing disabled. Setting Scale derives Precision from its decimal
 * places, setting Precision turns on ShouldRefresh, and mouse capture changes send button-down and
 * button-up calls.
 */
using System;
using System.Linq;
using System.Windows;
using CSharpUtilities;
using ManagedServices;
using System.ComponentModel;
using Autodesk.Internal.Windows;
using System.Windows.Threading; 

namespace WPFCustomControls
{
    public class MaxWpfRibbonSpinner : MaxWpfControlBase
    {
        private decimal mMin;
        private decimal mMax;
        private decimal mInit;
        private decimal mScale;
        private bool mIsMouseCaptured;
        private decimal mValue;
        private int mPrecision;
        private bool mShowTextBox = true;
        private bool mCanSpin = true;
        private WpfSpinner.RightClickOnSpinnerBehaviorEnum mRightClickBehavior = WpfSpinner.RightClickOnSpinnerBehaviorEnum.Zeroes;

        public MaxWpfRibbonSpinner()
            : base()
        {
            Min          = 0.0M;
            Max          = 100.0M;
            MinWidth     = 35.0;
            Width        = 35.0;
            Init         = 0.0M;
            // Scale 1.0 runs AdjustPrecision, which finds no decimal places and sets Precision to
            // 0; that matches the default, so ShouldRefresh stays off and nothing is read yet.
            Scale        = 1.0M;
            CanSpin      = true;
            ResizeStyle |= Autodesk.Windows.RibbonItemResizeStyles.Grow;

            // With this handler, each Value change calls RunValueChanged twice, once from
            // OnValueChanged and once here; the second call finds the dispatch already pending and
            // adds nothing.
            ValueChanged += new EventHandler<EventArgs>(SpinnerValueChanged);

            HostEvent += new EventHandler<HostEventArgs>(HandleHostEvent);
        }
        
        public override void CopyFrom(Autodesk.Windows.RibbonItem source)
        {
            base.CopyFrom(source);

            MaxWpfRibbonSpinner maxSpinner = source as MaxWpfRibbonSpinner;

            if (null == maxSpinner)
            {
                return;
            }

            // Value is copied last so it is constrained against the copied Min, Max and Precision.
            // Precision is copied after Scale, so the source's Precision replaces the one the
            // Scale setter derived.
            Min                      = maxSpinner.Min;
            Max                      = maxSpinner.Max;
            Init                     = maxSpinner.Init;
            Scale                    = maxSpinner.Scale;
            CanSpin                  = maxSpinner.CanSpin;
            RightClickOnSpinnerBehavior = maxSpinner.RightClickOnSpinnerBehavior; 
            Precision                = maxSpinner.Precision;
            Value                    = maxSpinner.Value;
        }

        protected override void OnInitialized(object sender, EventArgs e)
        {
            base.OnInitialized(sender, e);
            // After base initialization, Init is applied to Value without being sent to the
            // script.
            ProcessInitValue();
        }


        /*********************************/

        public static readonly string MinPropertyName = "Min";

        [DefaultValue(0.0)]
        public decimal Min
        {
            get
            {
                return mMin;
            }
            set
            {
                if (value == mMin)
                {
                    return;
                }

                mMin = value;

                NotifyPropertyChanged(MinPropertyName);
            }
        }

        /*********************************/

        public static readonly string MaxPropertyName = "Max";

        [DefaultValue(100.0)]
        public decimal Max
        {
            get
            {
                return mMax;
            }
            set
            {
                if (value == mMax)
                {
                    return;
                }

                mMax = value;

                NotifyPropertyChanged(MaxPropertyName);
            }
        }

        /*********************************/

        public static readonly string InitPropertyName = "Init";

        [DefaultValue(0)]
        public decimal Init
        {
            get
            {
                return mInit;
            }
            set
            {
                if (value == mInit)
                {
                    return;
                }

                mInit = value;

                NotifyPropertyChanged(InitPropertyName);
            }
        }

        /*********************************/

        public static readonly string ScalePropertyName = "Scale";

        [DefaultValue(1.0)]
        public decimal Scale
        {
            get
            {
                return mScale;
            }
            set
            {
                if (value == mScale)
                {
                    return;
                }

                mScale = value;

                // Precision is recomputed before the notification, so listeners see the new
                // Precision when they learn Scale changed.
                AdjustPrecision();

                NotifyPropertyChanged(ScalePropertyName);
            }
        }

        /*********************************/

        public static readonly string ShowTextBoxPropertyName = "ShowTextBox";

        [DefaultValue(0.0)]
        public bool ShowTextBox
        {
            get
            {
                return mShowTextBox;
            }
            set
            {
                if (mShowTextBox == value) 
                {
                    return;
                }

                mShowTextBox = value;

                NotifyPropertyChanged(ShowTextBoxPropertyName);
            }
        }

        /*********************************/

        public static readonly string CanSpinPropertyName = "CanSpin";

        [DefaultValue(true)]
        public bool CanSpin
        {
            get
            {
                return mCanSpin;
            }
            set
            {
                if (mCanSpin == value)
                {
                    return;
                }

                mCanSpin = value;

                NotifyPropertyChanged(CanSpinPropertyName);
            }
        }

        /*********************************/

        public static readonly string IsMouseCapturedPropertyName = "IsMouseCaptured";

        [DefaultValue(false)]
        public bool IsMouseCaptured
        {
            get
            {
                return mIsMouseCaptured;
            }
            set
            {
                if (mIsMouseCaptured == value)
                {
                    return;
                }

                mIsMouseCaptured = value;

                OnIsMouseCapturedChanged(EventArgs.Empty);

                NotifyPropertyChanged(IsMouseCapturedPropertyName);
            }
        }

        public event EventHandler<EventArgs> IsMouseCapturedChanged;
        /// <summary>
        /// Capture start sends "&lt;callback&gt;.OnButtonDown(value)" and release sends OnButtonUp,
        /// both with the current Value, before IsMouseCapturedChanged subscribers run. These calls
        /// do not check the callback or MaxscriptPushEnabled.
        /// </summary>
        protected virtual void OnIsMouseCapturedChanged(EventArgs aArgs)
        {
            if (IsMouseCaptured)
            {
                RunButtonDown(Value);
            }
            else
            {
                RunButtonUp(Value);
            }
            DelegateCaller.Call(IsMouseCapturedChanged, this, aArgs);
        }

        /*********************************/

        public static readonly string RightClickOnSpinnerBehaviorName = "RightClickOnSpinnerBehavior";

        [DefaultValue(WpfSpinner.RightClickOnSpinnerBehaviorEnum.Zeroes)]
        public WpfSpinner.RightClickOnSpinnerBehaviorEnum RightClickOnSpinnerBehavior
        {
            get
            {
                return mRightClickBehavior;
            }
            set
            {
                if (mRightClickBehavior == value)
                {
                    return;
                }

                mRightClickBehavior = value;

                NotifyPropertyChanged(RightClickOnSpinnerBehaviorName);
            }
        }

        /*********************************/
        decimal ConstrainValue(decimal value)
        {
            return WpfSpinner.ConstrainValue( value, Min, Max, Precision );
        }

        public static readonly string ValuePropertyName = "Value";

        [DefaultValue(0.0)]
        public decimal Value
        {
            get
            {
                return mValue;
            }
            set
            {
                if (mValue == value)
                {
                    return;
                }

                // The equality check uses the input before it is constrained, so a different input
                // that constrains to the current value still raises OnValueChanged and the
                // notification.
                mValue = ConstrainValue(value);

                OnValueChanged(EventArgs.Empty);

                NotifyPropertyChanged(ValuePropertyName);
            }
        }

        public event EventHandler<EventArgs> ValueChanged;
        protected virtual void OnValueChanged(EventArgs aArgs)
        {
            // The value is pushed before ValueChanged subscribers are called.
            RunValueChanged(Value);
            DelegateCaller.Call(ValueChanged, this, aArgs);
        }

        public virtual void RunButtonDown(decimal newValue)
        {
            MaxscriptSDK.ExecuteMaxscriptCommand(MaxscriptSDK.AssembleScript("{0}.OnButtonDown({1})", MaxscriptCallback, newValue));
        }
        public virtual void RunButtonUp(decimal newValue)
        {
            MaxscriptSDK.ExecuteMaxscriptCommand(MaxscriptSDK.AssembleScript("{0}.OnButtonUp({1})", MaxscriptCallback, newValue));
        }
        public virtual void RunEditEnter(decimal newValue)
        {
            MaxscriptSDK.ExecuteMaxscriptCommand(MaxscriptSDK.AssembleScript("{0}.OnEnter({1})", MaxscriptCallback, newValue));
        }
        protected override void ValueRefresh(string script)
        {
            // While a push is scheduled, reading is skipped so that Value, which the pending
            // dispatch will send, is not replaced by the script's value first.
            if( null != PendingValueChangedOperation )
            {
                return;
            }
            // A null result leaves Value unchanged; otherwise the float is cast to decimal and
            // constrained by the setter.
            var queryResult = MaxscriptSDK.ExecuteFloatMaxscriptQuery(script);

            if (queryResult != null)
            {
                var originalMaxscriptPushEnabled = MaxscriptPushEnabled;
                try
                {
                    MaxscriptPushEnabled = false;
                    Value = (decimal)queryResult;
                }
                finally
                {
                    MaxscriptPushEnabled = originalMaxscriptPushEnabled;
                }
            }
        }

        void ProcessInitValue()
        {
            // An Init outside [Min, Max] is ignored: with Min 0, Max 100 and Init 150, Value stays
            // as it is. Pushing is disabled so the initial value is not sent to the script.
            if (Init < Min || Init > Max)
            {
                return;
            }
            var originalMaxscriptPushEnabled = MaxscriptPushEnabled;
            try
            {
                MaxscriptPushEnabled = false;
                Value                = Init;
            }
            finally
            {
                MaxscriptPushEnabled = originalMaxscriptPushEnabled;
            }
        }

        public static readonly string PrecisionPropertyName = "Precision";

        [DefaultValue(0)]
        public int Precision
        {
            get
            {
                return mPrecision;
            }
            set
            {
                if (value == mPrecision)
                {
                    return;
                }

                mPrecision = value;

                // Any Precision change turns refreshing on. The first one triggers
                // ExecuteValueRefresh through the ShouldRefresh setter; later ones find it already
                // true.
                ShouldRefresh = true;

                NotifyPropertyChanged(PrecisionPropertyName);
            }
        }
        /// <summary>
        /// Counts the decimal places of Scale by multiplying by 10 until the value equals its
        /// truncation to int. For Scale 0.25: 0 → 2.5 (int 2, not equal) → 25 (equal), giving 2. A
        /// Scale of 5 gives 0. Zero returns early because the loop would never end, and a Scale
        /// beyond the int range makes the cast throw an OverflowException.
        /// </summary>
        void AdjustPrecision()
        {
            if (Decimal.Zero == Scale)
            {
                return;
            }
            
            int sig_dig = 0;

            // put the scale in the local variable multiplier
            decimal multiplier = Scale;

            // convert it to int, drop the decimals.
            int scale_int      = (int)multiplier;

            var dot_scanning = true;
            while (dot_scanning)
            {
                // is the scaled number an integer value?
                if (scale_int == 0 || multiplier / scale_int != 1)
                {
                    // no, let's shaking its branches to search for digits to our right.
                    sig_dig++;
                    multiplier *= 10;
                    scale_int  = (int)multiplier;
                }
                else
                {
                    // yes, that means it's time to stop counting.
                    dot_scanning = false;
                }
            }
            
            if (sig_dig == 0)
            {
                Precision = 0;
            }
            else
            {
                // An integral Scale forces Precision 0. Otherwise the larger of the count and the
                // global spinner setting wins: 2 places with a setting of 3 gives 3, and with a
                // setting of 1 gives 2.
                Precision = Math.Max(sig_dig, SpinnerSettings.GetPrecision());
            }

            // Re-reads the value under the new precision, provided ShouldRefresh is on.
            ExecuteValueRefresh();
        }

        /// <summary>
        /// Each ActionItemButtonRefresh recomputes precision from Scale, which also refreshes. The
        /// base class's own handler for the same event refreshes again.
        /// </summary>
        void HandleHostEvent(object sender, HostEventArgs e)
        {
            var maxEvent = e as MaxHostEventArgs;
            if (null == maxEvent)
            {
                return;
            }
            if (maxEvent.EventType == MaxHostEventArgs.MaxHostEventType.ActionItemButtonRefresh)
            {
                AdjustPrecision();
            }
        }

        internal void SpinnerValueChanged(object sender, EventArgs args)
        {
            // Duplicates the push from OnValueChanged; the pending-dispatch check keeps it from
            // sending a second time.
            RunValueChanged(Value);
        }

        /// <summary>
        /// Changes are coalesced: only the first change schedules a dispatch at Loaded priority,
        /// and it pushes the value current when it runs. Later changes until it runs send nothing
        /// of their own.
        /// </summary>
        protected override void ExecuteValueChanged(object newValue)
        {
            if( null == PendingValueChangedOperation )
            {
                // CurrentDispatcher is the calling thread's dispatcher. The lambda reads Value
                // when it runs, so the newValue argument is not what gets sent.
                PendingValueChangedOperation = Dispatcher.CurrentDispatcher.BeginInvoke( DispatcherPriority.Loaded, 
                                               new RunValueDelegate( () => { RunValueChangedNow( Value ); } ) );
            }
        }

        void RunValueChangedNow( object newValue )
        {
            base.ExecuteValueChanged( newValue );
            // Clearing the marker after the send lets the next change schedule a new dispatch.
            PendingValueChangedOperation = null;
        }
        DispatcherOperation PendingValueChangedOperation { get; set; }

        delegate void RunValueDelegate();
    }
}
