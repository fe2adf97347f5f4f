/*
 * Binds a ribbon color swatch to a script callback in both directions. Setting ColorValue formats
 * its red, green and blue bytes as a "(color r g b)" literal and sends it to the callback's change
 * handler through the base class's RunValueChanged. ValueRefresh runs on initialization and on
 * refresh: it queries the callback for a color and writes it into ColorValue with pushing
 * disabled, so a value read from the script is not sent back.
 */
using System;
using System.Windows.Media;
using Autodesk.Windows;
using ManagedServices;
using System.ComponentModel;

namespace WPFCustomControls
{
    public class MaxWpfColorSwatch : MaxWpfControlBase
    {
        public MaxWpfColorSwatch()
            : base()
        {
            MinWidth    = 40.0;
            Width       = 40.0;

            ResizeStyle |= Autodesk.Windows.RibbonItemResizeStyles.Grow;
            // White differs from the field's default Color, so the setter runs, but
            // RunValueChanged sends nothing because no callback is set yet.
            ColorValue = Colors.White;
        }
        public override void CopyFrom(Autodesk.Windows.RibbonItem source)
        {
            base.CopyFrom(source);

            MaxWpfColorSwatch maxSwatch = source as MaxWpfColorSwatch;

            if (null == maxSwatch)
            {
                return;
            }
            ColorValue  = maxSwatch.ColorValue;
            ItemHeight  = maxSwatch.ItemHeight;
        }

        protected override void OnInitialized(object sender, EventArgs e)
        {
            base.OnInitialized(sender, e);

            ExecuteValueRefresh();
        }

        protected override void ValueRefresh(System.String script)
        {
            // A null conversion result leaves the color unchanged.
            var queryResult = MaxscriptSDK.ConvertColorRefToColor(MaxscriptSDK.ExecuteColorMaxscriptQuery(script));
            if (queryResult != null)
            {
                // The previous push flag is restored in finally, so an exception in the setter
                // does not leave pushing disabled.
                var originalMaxscriptPushEnabled = MaxscriptPushEnabled;
                try
                {
                    MaxscriptPushEnabled = false;
                    ColorValue = (Color)queryResult;
                }
                finally
                {
                    MaxscriptPushEnabled = originalMaxscriptPushEnabled;
                }
            }
        }

        /*********************************/

        public static readonly string ColorValuePropertyName = "ColorValue";

        private Color mColorValue;
        
        [DefaultValue("White")]
        public Color ColorValue
        {
            get
            {
                return mColorValue;
            }
            set
            {
                if (value == mColorValue)
                {
                    return;
                }

                mColorValue = value;

                UpdateValue();

                NotifyPropertyChanged(ColorValuePropertyName);
            }
        }

        void UpdateValue()
        {
            // Only R, G and B are written and alpha is dropped; Colors.Orange (255, 165, 0)
            // becomes "(color 255 165 0)".
            string posible_maxscript_value = String.Format("(color {0} {1} {2})", ColorValue.R, ColorValue.G, ColorValue.B);
            
            RunValueChanged(posible_maxscript_value);
        }

        //default height of 24.
        public static readonly string ItemHeightPropertyName = "ItemHeight";
        private double mItemHeight = 24.0;

        /// <summary>
        /// CopyFrom copies this value and changes to it raise a property notification; nothing in
        /// this class uses it for sizing.
        /// </summary>
        [DefaultValue(24.0)]
        public double ItemHeight
        {
            get { return mItemHeight; }
            set
            {
                if (mItemHeight == value)
                    return;

                mItemHeight = value;

                NotifyPropertyChanged(ItemHeightPropertyName);
            }
        }
    }
}
