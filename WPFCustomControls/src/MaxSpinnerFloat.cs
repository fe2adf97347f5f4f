/*
 * Ribbon spinner that starts as a float spinner and otherwise keeps the base defaults.
 */
using System;
using ManagedServices;

namespace WPFCustomControls
{
    public class MaxSpinnerFloat : MaxRibbonSpinner
    {
        public MaxSpinnerFloat()
            : base()
        {
            this.ValueType = SpinnerType.Float;
        }
    }
}
