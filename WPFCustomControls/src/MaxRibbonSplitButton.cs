/*
 * Makes a ribbon split button whose selected item can follow a script query. On an
 * ActionItemButtonRefresh host event, if the button is synchronized with its current item and
 * MaxscriptIndexCallback is set, the callback runs as an integer query. The result is turned from
 * one-based into zero-based, and the item at that index becomes Current if it lies within Items.
 * AllowOrientation is kept equal to IsSplit at construction and whenever IsSplit changes.
 */
using System;
using System.ComponentModel;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using ManagedServices;

namespace WPFCustomControls
{
    public class MaxRibbonSplitButton : RibbonSplitButton
    {
        public MaxRibbonSplitButton()
        {
            HostEvent += new EventHandler<HostEventArgs>(HandleItemRefresh);
            ListImageSize = RibbonImageSize.Standard;

            AllowOrientation = IsSplit;

            // Keeps AllowOrientation tied to IsSplit after construction; the handler reacts only
            // to the IsSplit property name.
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(MaxRibbonSplitButton_PropertyChanged);
        }

        void MaxRibbonSplitButton_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IsSplitPropertyName)
            {
                AllowOrientation = IsSplit;
            }
        }

        internal static string AllowOrientationPropertyName = "AllowOrientation";

        public static readonly string MaxscriptIndexCallbackPropertyName = "MaxscriptIndexCallback";


        public override void CopyFrom(Autodesk.Windows.RibbonItem source)
        {
            base.CopyFrom(source);

            MaxRibbonSplitButton maxSplitButton = source as MaxRibbonSplitButton;

            if (null == maxSplitButton)
            {
                return;
            }
            // Only the callback is copied beyond the base copy; DesiredIndex is not carried over.
            MaxscriptIndexCallback = maxSplitButton.MaxscriptIndexCallback;
        }


        /*********************************/

        private string mMaxscriptIndexCallback;

        [DefaultValue(null)]
        public string MaxscriptIndexCallback
        {
            get
            {
                return mMaxscriptIndexCallback;
            }
            set
            {
                if (value == mMaxscriptIndexCallback)
                {
                    return;
                }

                mMaxscriptIndexCallback = value;

                NotifyPropertyChanged(MaxscriptIndexCallbackPropertyName);
            }
        }

        /// <summary>
        /// The query result is treated as one-based, so a script returning 3 selects Items[2]. With
        /// no callback the index is cleared to null.
        /// </summary>
        void RecalculateDesiredIndex()
        {
            if ( null != MaxscriptIndexCallback )
            {
                DesiredIndex = MaxscriptSDK.ExecuteIntMaxscriptQuery(MaxscriptIndexCallback) - 1;      
            }
            else
            {
                DesiredIndex = null;
            }
        }

        private void HandleItemRefresh(object sender, HostEventArgs e)
        {
            var maxEvent = e as MaxHostEventArgs;
            if( null == maxEvent )
            {
                return;
            }
            if ( maxEvent.EventType == MaxHostEventArgs.MaxHostEventType.ActionItemButtonRefresh && IsSynchronizedWithCurrentItem )
            {
                if ( null != MaxscriptIndexCallback )
                {
                    RecalculateDesiredIndex();

                    // Comparisons with a null int? are false, so a null index selects nothing.
                    // Only 0 to Count-1 is accepted: a query returning 0 gives -1 and is ignored.
                    if ( 0 <= DesiredIndex && DesiredIndex < Items.Count)
                    {
                        Current = Items[(int)DesiredIndex];
                    }
                }
            }
        }

        int? DesiredIndex { get; set; }
    }
}
