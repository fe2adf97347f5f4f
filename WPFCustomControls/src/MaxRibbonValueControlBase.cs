using System;
using System.Collections.Generic;
using System.Linq;
using ManagedServices;
using Autodesk.Windows;
using System.ComponentModel;
using Autodesk.Internal.Windows;
using System.Runtime.InteropServices;

namespace WPFCustomControls
{
    /// <summary>
    /// Hosts a native control in a ribbon item and forwards its events to the script object named
    /// by MaxscriptCallback. Subclasses build the control and apply refreshed values.
    /// </summary>
    public abstract class MaxRibbonValueControlBase : RibbonHwnd, IMaxValueCtrlWndMsg, IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MaxRibbonValueControlBase()
        {
            // The host sends Refresh events when the control's value should be queried again from
            // script.
            HostEvent += HandleHostEventRefresh;
        }

        #region Public Methods
        
        /// <summary>
        /// Copy control properties from source, extends CopyFrom method of RibbonCommandItem
        /// </summary>
        /// <param name="source">source control</param>
        public override void CopyFrom(Autodesk.Windows.RibbonItem source)
        {
            base.CopyFrom(source);
            MaxRibbonValueControlBase ctrl = source as MaxRibbonValueControlBase;
            if (ctrl == null) return;

            // Only the callback name is copied. The cached query script is not, so the copy
            // assembles its own from this name on first use.
            MaxscriptCallback = ctrl.MaxscriptCallback;
        }
        #endregion

        #region Finalizer and Dispose
        /// <summary>
        /// Destructor
        /// </summary>
        ~MaxRibbonValueControlBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Release the managed and unmanaged resouces
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region CommandHandle
        private string mMaxscriptCallback;
        [DefaultValue(null)]
        public string MaxscriptCallback
        {
            get
            {
                return mMaxscriptCallback;
            }
            set
            {
                mMaxscriptCallback = value;
            }
        }

        public virtual void ValueChanged(Object newValue)
        {
            // Each event calls a method on the callback object, passing newValue as the argument.
            string command = MaxscriptSDK.AssembleScript("{0}.Onchanged({1})", MaxscriptCallback, newValue);
            MaxscriptSDK.ExecuteMaxscriptCommand(command);
        }

        public virtual void ButtonDown(Object newValue)
        {
            string command = MaxscriptSDK.AssembleScript("{0}.OnButtonDown({1})", MaxscriptCallback, newValue);
            MaxscriptSDK.ExecuteMaxscriptCommand(command);
        }

        public virtual void ButtonUp(Object newValue)
        {
            string command = MaxscriptSDK.AssembleScript("{0}.OnButtonUp({1})", MaxscriptCallback, newValue);
            MaxscriptSDK.ExecuteMaxscriptCommand(command);
        }

        public virtual void EditEnter(Object newValue)
        {
            string command = MaxscriptSDK.AssembleScript("{0}.OnEnter({1})", MaxscriptCallback, newValue);
            MaxscriptSDK.ExecuteMaxscriptCommand(command);
        }

        #endregion

        public abstract void ValueRefreshed(string script);

        protected void ExecuteValueRefreshed()
        {
            if (mScriptExecuteValueRefreshed == null)
            {
                // The query is assembled once and cached, so later changes to MaxscriptCallback do
                // not change which object GetValue is called on.
                mScriptExecuteValueRefreshed = MaxscriptSDK.AssembleScript("{0}.GetValue()", MaxscriptCallback);
            }
            ValueRefreshed(mScriptExecuteValueRefreshed);
        }
        private string mScriptExecuteValueRefreshed;

        #region WndProc
        /// <summary>
        /// Build hosting window.
        /// </summary>
        /// <param name="parent">parent window wrapper</param>
        /// <returns>new hosting window wrapper</returns>
        protected override HandleRef BuildWindowCore(HandleRef parent)
        {
            MaxNativeControl nativeCtrl = BuildNativeControl();

            // native class delegate event message processing
            nativeCtrl.MessageHandler = this;

            // Width and Height are doubles and are truncated to whole pixels, so 24.7 becomes 24.
            nativeCtrl.Width = (int)Width;
            nativeCtrl.Height = (int)Height;

            nativeCtrl.CreateControl(parent.Handle);

            // save the native control
            mNativeControlList.Add(nativeCtrl);

            // This must follow the Add above, because ValueRefreshed updates only controls already
            // in the list.
            ExecuteValueRefreshed();

            // return the handel who contains native control
            return new HandleRef(this, nativeCtrl.HostWindowHandle);
        }

        /// <summary>
        /// Destroy hosting native window
        /// </summary>
        /// <param name="window">the hosting window info</param>
        protected override void DestroyWindowCore(HandleRef window)
        {
            // One ribbon item can host several native windows, so the control is matched by its
            // host handle. Unmatched handles are still passed to the base.
            MaxNativeControl nativeCtrl = mNativeControlList.FirstOrDefault(control => control.HostWindowHandle == window.Handle);
            if (nativeCtrl != null)
            {
                mNativeControlList.Remove(nativeCtrl);
                nativeCtrl.DestroyControl();
            }
            base.DestroyWindowCore(window);
        }

        /// <summary>
        /// The native windows are destroyed only when disposing, on the thread that made them;
        /// the finalizer thread leaves them. The list is emptied, so later calls find nothing to
        /// destroy.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // release all hosted native controls
                foreach (var control in mNativeControlList)
                {
                    control.DestroyControl();
                }
                mNativeControlList.Clear();
            }
        }

        protected IEnumerable<MaxNativeControl> NativeControlList
        {
            get { return mNativeControlList; }
        }

        /// <summary>
        /// Abstract method, to be implemented in derived class
        /// </summary>
        /// <returns>a valid MaxNativeControl instance</returns>
        protected abstract MaxNativeControl BuildNativeControl();

        /// <summary>
        /// Refresh the value of the hosting control, sent by 3dsmax
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleHostEventRefresh(object sender, HostEventArgs e)
        {
            // Other event arguments and event types are ignored.
            MaxHostEventArgs arg = e as MaxHostEventArgs;
            if (arg == null) return;
            if (arg.EventType == MaxHostEventArgs.MaxHostEventType.ActionItemButtonRefresh)
            {
                ExecuteValueRefreshed();
            }
        }

        readonly List<MaxNativeControl> mNativeControlList = new List<MaxNativeControl>();
        #endregion
    }
}
