using System;
using System.Windows;

namespace WPFCustomControls
{
    /// <summary>
    /// Arguments of IDragEndNotifier.DragEnd.
    /// </summary>
    public class DragEndEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Runs a drag that tells the drop targets when it ends: the drag carries the notifier
    /// itself under typeof(IDragEndNotifier) beside the dragged data.
    /// </summary>
    internal class DragEndNotifier : IDragEndNotifier
    {
        public event EventHandler<DragEndEventArgs> DragEnd;

        /// <summary>
        /// Drags the data, given as its format type followed by the data, and returns once the
        /// drop ends.
        /// </summary>
        public static void DoDragDrop(DependencyObject source, params object[] formatThenData)
        {
            DragEndNotifier notifier = new DragEndNotifier();
            DataObject data = new DataObject();
            data.SetData((Type)formatThenData[0], formatThenData[1]);
            data.SetData(typeof(IDragEndNotifier), notifier);

            try
            {
                DragDrop.DoDragDrop(source, data, DragDropEffects.Copy | DragDropEffects.Move);
            }
            finally
            {
                EventHandler<DragEndEventArgs> handler = notifier.DragEnd;
                if (handler != null)
                {
                    handler(notifier, new DragEndEventArgs());
                }
            }
        }
    }
}
