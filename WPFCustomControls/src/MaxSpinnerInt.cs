/*
 * Ribbon spinner that keeps the base integer type, set here again explicitly.
 */
using System;
using ManagedServices;

namespace WPFCustomControls
{
    public class MaxSpinnerInt : MaxRibbonSpinner
    {
        public MaxSpinnerInt()
            : base()
        {
            this.ValueType = SpinnerType.Integer;
        }
       
    }
}
