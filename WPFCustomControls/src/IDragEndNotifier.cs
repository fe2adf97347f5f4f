/*
 * Contract for objects that announce the end of a drag operation.
 */
using System;

namespace WPFCustomControls
{
    interface IDragEndNotifier
    {
        event EventHandler<DragEndEventArgs> DragEnd;
    }
}
