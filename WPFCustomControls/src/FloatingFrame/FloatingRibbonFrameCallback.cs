/*
 * Attaches behaviour to a floating ribbon panel frame. Once loaded, the frame is placed just below
 * the mouse cursor and kept inside the working area of the cursor's screen. It closes when the
 * mouse leaves it, unless the ribbon is dragging, or when the right button is pressed on it. While
 * a text box inside it holds focus, the application's keyboard accelerators are turned off. The
 * static constructor subscribes to orphan-frame creation, so after the type is first used each
 * such frame gets its own instance, reachable only through the handlers it attached to that frame.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Input;

using ManagedServices;
using CSharpUtilities;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.Internal.Windows;
using Autodesk.Windows;

namespace WPFCustomControls.FloatingFrame
{
    class FloatingRibbonFrameCallback
    {
        /// <summary>
        /// Runs once, on first use of the type, so orphan frames created before then are not
        /// hooked.
        /// </summary>
        static FloatingRibbonFrameCallback()
        {
            RibbonPanelFrame.OrphanPanelFrameCreated += HandleOrphanPanelFrameCreated;
        }

        private static void HandleOrphanPanelFrameCreated(object sender, EventArgs e)
        {
            // The new instance is not stored; its handlers on the frame are what keep it
            // reachable.
            new FloatingRibbonFrameCallback((RibbonPanelFrame) sender);
        }

        public FloatingRibbonFrameCallback(RibbonPanelFrame frame)
        {
            this.AddCallbackHandlers(frame);
        }

        private void AddCallbackHandlers(RibbonPanelFrame frame)
        {
            frame.MouseLeave += new MouseEventHandler( HandleRibbonPanelFrameMouseLeave );
            frame.MouseDown += new MouseButtonEventHandler( HandleRibbonPanelFrameMouseDown );

            frame.PreviewGotKeyboardFocus += new KeyboardFocusChangedEventHandler( HandleRibbonPanelFramePreviewGotKeyboardFocus );
            frame.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler( HandleRibbonPanelFramePreviewLostKeyboardFocus );

            frame.Loaded += new RoutedEventHandler(this.HandleRibbonPanelFrameAutoPositionOnLoaded);
        }

        #region Events

        public void HandleRibbonPanelFrameAutoPositionOnLoaded(object sender, RoutedEventArgs e)
        {
            PositionWindow((RibbonPanelFrame)sender);
        }

        #region Closing conditions

        public void HandleRibbonPanelFrameMouseLeave(Object sender, EventArgs e)
        {
            // Leaving the frame during a ribbon drag keeps it open.
            if (!Autodesk.Windows.ComponentManager.Ribbon.IsDragging)
            {
                CloseRibbonPanelFrame((RibbonPanelFrame) sender);
            }
        }

        public void HandleRibbonPanelFrameMouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                CloseRibbonPanelFrame((RibbonPanelFrame) sender);
            }
        }
        public static void CloseRibbonPanelFrame(RibbonPanelFrame frame)
        {
            // The IsVisible check makes a second close request on an already hidden frame do
            // nothing.
            if (frame.IsVisible)
            {
                frame.Close();
                frame.Dispose();
            }
        }
        #endregion

        #region Keyboard focus
        public void HandleRibbonPanelFramePreviewLostKeyboardFocus(Object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TextBoxBase)
            {
                ManagedServices.AppSDK.EnableAccelerators();
            }
        }

        /// <summary>
        /// Accelerators stay off while a text box inside the frame is focused, so keystrokes go to
        /// the text box; the lost-focus handler turns them back on.
        /// </summary>
        public void HandleRibbonPanelFramePreviewGotKeyboardFocus(Object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TextBoxBase)
            {
                ManagedServices.AppSDK.DisableAccelerators();
            }
        }

        #endregion

        #endregion

        #region Auto positioning
        public static void PositionWindow(Window window)
        {
            try 
            {
                var mouseInPixels = ManagedServices.Mouse.GetCursorPos();
                var mouseInDips = CSharpUtilities.WpfUtilities.ConvertToDeviceIndependentUnits(mouseInPixels, window);

                var locationInPixels = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int) mouseInPixels.X, (int) mouseInPixels.Y)).WorkingArea;
                var areaInDips = CSharpUtilities.WpfUtilities.ConvertToDeviceIndependentUnits(new Rect(locationInPixels.X, locationInPixels.Y, locationInPixels.Width, locationInPixels.Height), window);

                // Example in DIPs: a work area 0..1920 wide, a window 300 wide and cursor X 100
                // give max(0, -50) = 0, then min(1620, 0) = 0, so the window is centred on the
                // cursor only when that fits.
                double left = Math.Max(areaInDips.Left, mouseInDips.X - window.ActualWidth / 2);
                left = Math.Min(areaInDips.Right - window.ActualWidth, left);
                window.Left = left;

                // The top edge sits at the cursor unless the bottom would pass the work area:
                // cursor Y 1000, height 200 and bottom 1040 give min(840, 1000) = 840.
                double top = Math.Max(areaInDips.Top, mouseInDips.Y);
                top = Math.Min(areaInDips.Bottom - window.ActualHeight, top);
                window.Top = top;
            }
            catch (Exception)
            {
            }
        }
        #endregion

    }
}
