using System;
using Autodesk.Windows;

namespace WPFCustomControls
{
    /// <summary>
    /// Carries the ribbon item that was clicked.
    /// </summary>
    public class MaxRibbonItemEventArgs : EventArgs
    {
        public MaxRibbonItemEventArgs(RibbonItem item)
        {
            this.Item = item;
        }

        public RibbonItem Item { get; private set; }
    }
}
