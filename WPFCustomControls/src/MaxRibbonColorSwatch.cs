using System;
using System.Linq;
using ManagedServices;

namespace WPFCustomControls
{
    public class MaxRibbonColorSwatch : MaxRibbonValueControlBase
    {
        public MaxRibbonColorSwatch()
        {
            // Stored here and handed to each native control as its initial value when that control
            // is built.
            InitColor = 0x00000000;
        }

        /// <summary>
        /// Copy control properties from source, extends CopyFrom method of RibbonCommandItem
        /// </summary>
        /// <param name="source">source control</param>
        public override void CopyFrom(Autodesk.Windows.RibbonItem source)
        {
            base.CopyFrom(source);
            MaxRibbonColorSwatch ctrl = source as MaxRibbonColorSwatch;
            if (ctrl == null) return;

            InitColor = ctrl.InitColor;
        }

        public override void ValueChanged(object newValue)
        {
            // Values that are not uint are ignored and no callback runs.
            if (newValue.GetType() != typeof(uint))
            {
                return;
            }

            // uint sent from swatch is in format of AARRGGBB, Maxscript staffs will be confused about that,
            // here we convert it to legal color format.
            uint argb = (uint)newValue;
            // The low byte becomes red, the next byte green and the next blue; the top byte is
            // dropped. For example, 0x00FF8040 gives "(color 64 128 255)".
            uint red = argb & 0x000000FF;
            uint green = (argb >> 8) & 0x000000FF;
            uint blue = (argb >> 16) & 0x000000FF;

            // assemble the color code
            string color_def = string.Format("(color {0} {1} {2})", red, green, blue);

            // execute the callback on value chanded
            string command = MaxscriptSDK.AssembleScript("{0}.OnChanged({1})", MaxscriptCallback, color_def);
            MaxscriptSDK.ExecuteMaxscriptCommand(command);            
        }

        public override void ValueRefreshed(string script)
        {
            // query the value of control
            System.ValueType val = MaxscriptSDK.ExecuteColorMaxscriptQuery(script);
            if (val != null)
            {
                // conver the color code to AARRGGBB at 3dsmax backend
                try
                {
                    // If the conversion fails, for example because the value is negative, the
                    // exception is swallowed and the native controls keep their current value.
                    uint color = Convert.ToUInt32(val);

                    // update the value of native control
                    foreach (MaxColorSwatch ns in NativeControlList)
                    {
                        ns.CurrentValue = color;
                    }
                }
                catch // in case color conversion is failed
                {
                }
            }
        }

        public uint InitColor { get; set; }

        protected override MaxNativeControl BuildNativeControl()
        {
            // InitColor is read when the hosting window is built, so changes after that do not
            // reach existing controls.
            return new MaxColorSwatch() { InitialValue = InitColor };
        }
    }
}
