// Stand-in for the host application's native controls: CreateControl makes a plain child window on
// the parent it is given, so a hosting window gets a real handle, and the control keeps the values
// it is given. A plain window takes no input, so it sends its message handler nothing.
using System;
using System.Runtime.InteropServices;

namespace ManagedServices
{
    /// <summary>
    /// Takes the messages of a native value control.
    /// </summary>
    public interface IMaxValueCtrlWndMsg
    {
        void ValueChanged(object newValue);

        void ButtonDown(object newValue);

        void ButtonUp(object newValue);

        void EditEnter(object newValue);
    }

    public class MaxNativeControl
    {
        private const int ChildVisibleStyle = 0x40000000 | 0x10000000;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style,
            int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr window);

        public IMaxValueCtrlWndMsg MessageHandler { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// The control's window, once it is created.
        /// </summary>
        public IntPtr HostWindowHandle { get; private set; }

        public void CreateControl(IntPtr parent)
        {
            HostWindowHandle = CreateWindowEx(0, "STATIC", string.Empty, ChildVisibleStyle, 0, 0, Width, Height,
                parent, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        }

        public void DestroyControl()
        {
            if (HostWindowHandle != IntPtr.Zero)
            {
                DestroyWindow(HostWindowHandle);
                HostWindowHandle = IntPtr.Zero;
            }
        }
    }

    public class MaxSpinner : MaxNativeControl
    {
        /// <summary>
        /// Whether the spinner holds whole or decimal numbers.
        /// </summary>
        public object ValueType { get; set; }

        public object MinimumValue { get; set; }

        public object MaximumValue { get; set; }

        public object InitialValue { get; set; }

        public object Scale { get; set; }

        public object CurrentValue { get; set; }

        public bool Indeterminate { get; set; }

        public bool ShowEditControl { get; set; }
    }

    public class MaxColorSwatch : MaxNativeControl
    {
        public uint InitialValue { get; set; }

        public uint CurrentValue { get; set; }
    }
}
