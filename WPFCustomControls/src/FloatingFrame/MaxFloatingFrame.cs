/*
 * Shows copies of modeling ribbon panels in a single floating frame owned by the application
 * window, and tears them down when that frame closes. ShowPanels acts as a toggle: a call while a
 * frame is open closes it instead of opening a new one. Each copy is added both to the frame and
 * to its source panel's tab. HandleClosed is reached through the Closed handler that the
 * FloatingFrame setter attaches. It removes those copies from the tabs, clears the frame, raises
 * FrameClosed and restores the ribbon lock mode saved when the frame was shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Internal.Windows;
using Autodesk.Windows;
using System.Collections;
using System.Reflection;

using ManagedServices;
using System.Windows;
using CSharpUtilities;

namespace WPFCustomControls.FloatingFrame
{
    public class MaxFloatingFrame
    {
        public void ShowPanels(ICollection<MaxModelingRibbonPanel> panels)
        {
            MaxRibbonControl ribbon = Autodesk.Windows.ComponentManager.Ribbon as MaxRibbonControl;
            // Nothing is shown for an empty collection or when the current ribbon is not a
            // MaxRibbonControl.
            if (panels.Count <= 0 || ribbon == null)
            {
                return;
            }

            if (this.FloatingFrame != null)
            {
                // When Close raises Closed, HandleClosed has already cleared the frame, and this
                // assignment changes nothing.
                FloatingRibbonFrameCallback.CloseRibbonPanelFrame(this.FloatingFrame);
                this.FloatingFrame = null;
                return;
            }

            var panel = RibbonPanelFrame.CreateInstance();
            // The property is found by reflection; if it is absent, the frame gets no parent
            // ribbon and the lock mode is left as it was.
            var prop = GetParentRibbonProperty();
            if (prop != null)
            {
                panel.SetValue(prop, ribbon);

                // 359991 - while the panel is open, the pin item auto-hide should be disabled
                this.RibbonLockMode = ribbon.LockMode;
                ribbon.LockMode = RibbonLockModes.PopupOpen;
            }


            // 340344: The non-MAXScript modeling toolbars were grayed by default and became
            // enabled after they were pinned to the ribbon.
            foreach (var panelItem in panels)
            {
                // The copy is fixed to a vertical layout that cannot be toggled.
                var panelInFloatingFrame = (MaxModelingRibbonPanel) RibbonUtilities.CopyTree( panelItem, ribbon.ReverseBindingStorage );
                panelInFloatingFrame.FloatingOrientation = System.Windows.Controls.Orientation.Vertical;
                panelInFloatingFrame.CanToggleOrientation = false;
                panelInFloatingFrame.IsFloating = true;
                panelInFloatingFrame.ActionItemIndex = 0; // so the actions are aligned at top

                #region WPF workaround
                // Unfortunately WPF will not let an item be in 2 XAML visual structures at the same time. So we need to clone the item. 
                panel.Panels.Add(panelInFloatingFrame);
                // The copy is also added to the source panel's tab; HandleClosed removes it from
                // there when the frame closes.
                panelItem.Tab.Panels.Add(panelInFloatingFrame);
                #endregion
            }

            panel.AllowsTransparency = false;
            var windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(panel);
            // Making the application window the owner keeps the frame above that window and
            // minimises it along with it.
            windowInteropHelper.Owner = Autodesk.Windows.ComponentManager.ApplicationWindow;
            // The setter hooks Closed and attaches a FloatingRibbonFrameCallback, so the frame
            // gets its positioning and closing behaviour before it is shown.
            this.FloatingFrame = panel;

            // Because the preview events are marked handled, the callback's right-button MouseDown
            // close does not run for this frame.
            this.FloatingFrame.PreviewMouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(DisableRightClick);
            this.FloatingFrame.PreviewMouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(DisableRightClick);
            this.FloatingFrame.ShowWindow();
        }

        /// <summary>
        /// This allows us to prevent the right click so its not used to dismiss the panel
        /// </summary>
        private static void DisableRightClick(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            args.Handled = true;
        }

        #region Getting whether the parent is modeling tab
        /// <summary>
        /// Null when RibbonControl has no such non-public static field; GetParentRibbonProperty
        /// then returns null.
        /// </summary>
        private static FieldInfo ParentRibbonControlPropertyInfo =
            typeof(RibbonControl).GetField("ParentRibbonControlProperty",
            BindingFlags.NonPublic | BindingFlags.Static);

        private DependencyProperty GetParentRibbonProperty()
        {
            if (null != ParentRibbonControlPropertyInfo)
            {
                return (DependencyProperty)ParentRibbonControlPropertyInfo.GetValue(null);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Only closes the frame; the cleanup happens in HandleClosed. Unlike
        /// CloseRibbonPanelFrame, this does not dispose the frame.
        /// </summary>
        public void CloseFrame()
        {
            if (this.FloatingFrame != null)
            {
                this.FloatingFrame.Close();
            }
        }


        #region private properties 

        /// <summary>
        /// Each panel is removed from its tab before the frame reference is cleared, because the
        /// loop reads that reference.
        /// </summary>
        private void HandleClosed(object sender, EventArgs e)
        {
            foreach (RibbonPanel item in this.FloatingFrame.Panels)
            {
                item.Tab.Panels.Remove(item);
            }
            this.FloatingFrame = null;
            this.RaiseFrameClosed();

            var ribbon = Autodesk.Windows.ComponentManager.Ribbon as MaxRibbonControl;
            if (ribbon != null)
            {
                ribbon.LockMode = this.RibbonLockMode;
            }
        }

        private RibbonLockModes RibbonLockMode { get; set; }

        /// <summary>
        /// The setter moves the Closed subscription from the old frame to the new one; assigning
        /// the current frame again does nothing.
        /// </summary>
        private RibbonPanelFrame FloatingFrame
        {
            get
            {
                return this.mFloatingFrame;
            }
            set
            {
                if (value == this.mFloatingFrame)
                {
                    return;
                }

                if (this.mFloatingFrame != null)
                {
                    this.mFloatingFrame.Closed -= new System.EventHandler(this.HandleClosed);
                }

                this.mFloatingFrame = value;

                if (this.mFloatingFrame != null)
                {
                    this.mFloatingFrame.Closed += new System.EventHandler(this.HandleClosed);
                    new FloatingRibbonFrameCallback(this.mFloatingFrame); // Add camllback
                }
            }
        }
        private RibbonPanelFrame mFloatingFrame;

        #endregion


        public event EventHandler<EventArgs> FrameClosed;

        protected virtual void OnFrameClosed(EventArgs args)
        {
            DelegateCaller.Call(this.FrameClosed, this, args);
        }

        private void RaiseFrameClosed()
        {
            this.OnFrameClosed(EventArgs.Empty);
        }

    }
}
