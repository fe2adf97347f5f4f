/*
 * Describes a ribbon spinner item through its settings and turns those settings into native
 * spinner controls. A new item is an integer spinner from 0 to 100, with no initial value, a scale
 * of 1, not indeterminate, and with an edit box. CopyFrom takes these settings from another
 * spinner item. BuildNativeControl passes the current settings to each new MaxSpinner.
 * ValueRefreshed runs a MAXScript query of the kind ValueType selects and pushes the result into
 * each native control in NativeControlList.
 */
using System;
using System.Linq;
using ManagedServices;

namespace WPFCustomControls
{
    // present as the standard int & float spinners
    public class MaxRibbonSpinner : MaxRibbonValueControlBase
    {
        #region Enums
        public enum SpinnerType
        {
            Integer,
            Float,
        }
        #endregion

        #region Constructors

        public MaxRibbonSpinner()
        {
            this.ValueType = SpinnerType.Integer;
            this.Min = 0;
            this.Max = 100;
            this.Init = null;
            this.Indeterminate = false;
            this.Scale = 1;
            this.ShowEditBox = true;
        }

        public override void CopyFrom(Autodesk.Windows.RibbonItem source)
        {
            // The base settings are copied even when the source is not a spinner item; only in
            // that case does the method stop before the spinner fields.
            base.CopyFrom(source);
            MaxRibbonSpinner spnr = source as MaxRibbonSpinner;
            if(spnr == null)
            {
                return;
            }
            this.ValueType = spnr.ValueType;
            this.Min = spnr.Min;
            this.Max = spnr.Max;
            this.Init = spnr.Init;
            this.Scale = spnr.Scale;
            this.Indeterminate = spnr.Indeterminate;
            this.ShowEditBox = spnr.ShowEditBox;
        }
        #endregion

        #region Spinner types/values
        public SpinnerType ValueType { get; set; }
        /// <summary>
        /// Min, Max, Init and Scale are typed object and go to the native control as they are;
        /// nothing here converts them to match ValueType.
        /// </summary>
        public object Min { get; set; }
        public object Max { get; set; }
        public object Init { get; set; }
        public object Scale { get; set; }
        public bool Indeterminate { get; set; }
        public bool ShowEditBox { get; set; }
        #endregion

        #region RibbonValueControlBase Overrides

        public override void ValueRefreshed(string script)
        {
            object val = null;
            if(SpinnerType.Integer == this.ValueType)
            {
                val = MaxscriptSDK.ExecuteIntMaxscriptQuery(script);
            }
            else if(SpinnerType.Float == this.ValueType)
            {
                val = MaxscriptSDK.ExecuteFloatMaxscriptQuery(script);
            }
            // When val stays null, for instance for a ValueType that matches neither branch, the
            // controls keep their current value.
            if (null != val)
            {
                // set the value for all native controls in this object
                foreach (MaxSpinner nativeCtrl in this.NativeControlList)
                {
                    // The foreach casts each list entry to MaxSpinner, the type BuildNativeControl
                    // creates, so an entry of any other type throws InvalidCastException.
                    nativeCtrl.CurrentValue = val;
                }
            }
        }

        protected override MaxNativeControl BuildNativeControl()
        {
            return new MaxSpinner()
            {
                ValueType = this.ValueType,
                MinimumValue = this.Min,
                MaximumValue = this.Max,
                InitialValue = this.Init,
                Scale = this.Scale,
                Indeterminate = this.Indeterminate,
                ShowEditControl = this.ShowEditBox
            };
        }
        #endregion
    }
}
