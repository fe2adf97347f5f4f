using System;
using System.Linq;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using System.Reflection;
using System.ComponentModel;
using ManagedServices;

namespace WPFCustomControls
{
    /// <summary>
    /// Ribbon radio button group where the selected item is set via a callback.
    /// </summary>
    public class MaxRibbonRadioButtonGroup : RibbonRadioButtonGroup
    {
        #region "Constants"
        /// <summary>
        /// Name of the <see cref="MaxscriptIndexCallback"/> property.
        /// </summary>
        public static readonly string MaxscriptIndexCallbackPropertyName = "MaxscriptIndexCallback";
        #endregion

        #region "Fields"
        /// <summary>
        /// Handle to the protected method <see cref="RibbonRadioButtonGroup.ApplyInheritedProperties"/>
        /// </summary>
        private static MethodInfo sApplyInheritedProperties = typeof(RibbonRadioButtonGroup).GetMethod("ApplyInheritedProperties",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.DefaultBinder, Type.EmptyTypes, null);

        /// <summary>
        /// Set while inherited properties are reapplied, so the property changes this raises do not
        /// re-enter the handler.
        /// </summary>
        private bool mRecursionLock;
        #endregion

        #region "Private Methods"
        /// <summary>
        /// HostEvent can be handled at once, but PropertyChanged is only subscribed after
        /// Initialized.
        /// </summary>
        public MaxRibbonRadioButtonGroup()
        {
            // some changes can be applied immediately
            this.HostEvent += this.HandleItemRefresh;
        
            // we must wait until initialization is complete to react to some 
            // changes as apparently things aren't fully initialized. 
            this.Initialized += HandleInitialized;
        }

        /// <summary>
        /// Copies everything needed to support maxscript integration.
        /// </summary>
        /// <param name="source">The source item to copy from.</param>
        public override void CopyFrom(RibbonItem source)
        {
            // copy base class stuff.
            base.CopyFrom(source);

            // Only another group of this type carries the callback; other sources copy just the
            // base state.
            MaxRibbonRadioButtonGroup maxSource = source as MaxRibbonRadioButtonGroup;
            if (maxSource == null)
            {
                return;
            }

            // we don't support the clone from other types. (Not sure the point of this getting ported to ribbonitem)
            // Everything we care about was introduced by this class so no need to worry about whether we're cloning
            // from something that doesn't have the same features
            this.MaxscriptIndexCallback = maxSource.MaxscriptIndexCallback;
        }


        /// <summary>
        /// Base class already handles adding new buttons to the group. Here we check for the event indicating
        /// a combobox has been opened, at which time we evaluate current value and update as necessary.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleItemRefresh(object sender, HostEventArgs e)
        {
            MaxHostEventArgs maxArgs = e as MaxHostEventArgs;
            if (maxArgs == null)
            {
                // don't know what to do with this type of arguments.
                return;
            }

            // if we're opening the combo and we're synchronized with the current 3ds Max selection then
            // refresh the Current property to match whatever the callback indicates the selected value is
            if (maxArgs.EventType == MaxHostEventArgs.MaxHostEventType.ComboOpened && this.IsSynchronizedWithCurrentItem
                 && this.MaxscriptIndexCallback != null)
            {
                // The query is rerun on every combo open, so the selection tracks the current
                // scene state.
                RecalculateDesiredIndex();

                // update which item is selected in the ribbon
                if (0 <= this.DesiredIndex && DesiredIndex < this.Items.Count)
                {
                    this.Current = this.Items[DesiredIndex.Value];
                }
            }
        }

        /// <summary>
        /// Gets and sets the UID of a function by callback which we'll use to initialize the default value of this item upon first displaying
        /// the item, or whenever the item is refreshed.
        /// </summary>
        public string MaxscriptIndexCallback
        {
            get
            {
                return this.mMaxscriptIndexCallback;
            }
            set
            {
                // An unchanged value raises no PropertyChanged, so inherited properties are not
                // reapplied needlessly.
                if (value == this.mMaxscriptIndexCallback)
                {
                    return;
                }

                this.mMaxscriptIndexCallback = value;
                // After initialization this notification triggers HandlePropertyChanged, which
                // reapplies inherited properties.
                this.NotifyPropertyChanged(MaxRibbonRadioButtonGroup.MaxscriptIndexCallbackPropertyName);
            }
        }

        /// <summary>
        /// Backing field for the <see cref="MaxscriptIndexCallback"/> property.
        /// </summary>
        private string mMaxscriptIndexCallback;

        /// <summary>
        /// Ensures the <see cref="DesiredIndex"/> is refreshed.
        /// </summary>
        private void RecalculateDesiredIndex()
        {
            if (this.MaxscriptIndexCallback != null)
            {
                // The query result is 1-based: a result of 1 selects Items[0].
                this.DesiredIndex = MaxscriptSDK.ExecuteIntMaxscriptQuery(this.MaxscriptIndexCallback) - 1;
            }
            else
            {
                this.DesiredIndex = null;
            }
        }

        /// <summary>
        /// Gets and sets the index we should try to show based upon the state of the 3ds Max scene, or null
        /// if we know we should have no selection.
        /// </summary>
        private int? DesiredIndex { get; set; }

        /// <summary>
        /// Invoked after initializing. Registers for property changed notifications that we need.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleInitialized(object sender, EventArgs e)
        {
            // we need to watch for changes to some properties which, when changed, we'll reset the complete list right away
            this.PropertyChanged += HandlePropertyChanged;
        }

        /// <summary>
        /// Handles the property changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // avoid recursion locks.
            if (sender != this || this.mRecursionLock)
            {
                // Ignores notifications from other senders and those raised while inherited
                // properties are being reapplied.
                return;
            }

            // refresh list of inherited properties at the ribbon item level
            try
            {
                this.mRecursionLock = true;
                // The method takes no arguments. Exceptions it throws arrive wrapped in
                // TargetInvocationException.
                sApplyInheritedProperties.Invoke(this, null);
            }
            finally
            {
                // Reset in finally so a failed reapply does not block later property changes.
                this.mRecursionLock = false;
            }
        }

        #endregion
    }
}
