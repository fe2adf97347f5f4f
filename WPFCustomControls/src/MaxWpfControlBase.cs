/*
 * Serves as the base for ribbon items backed by a script struct named in MaxscriptCallback. Reads
 * go through ExecuteValueRefresh, which runs only when ShouldRefresh is true and a callback is
 * set. It passes "<callback>.GetValue()" to the subclass's ValueRefresh, then sets IsEnabled from
 * "<callback>.IsEnabled()" if the struct declares it. Writes go through RunValueChanged, which
 * sends "<callback>.Onchanged(value)" unless the callback is empty or MaxscriptPushEnabled is off.
 * Subclasses turn that flag off while applying values read from the script. Refresh runs on
 * ActionItemButtonRefresh host events and when ShouldRefresh changes.
 */
using System;
using System.ComponentModel;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using ManagedServices;

namespace WPFCustomControls
{
    public abstract class MaxWpfControlBase : RibbonItem
    {
        protected abstract void ValueRefresh(string script);

        public static readonly string MaxcriptCallbackPropertyName = "MaxscriptCallback";
        public static readonly string IsEnabledMaxscriptFunctionName = "IsEnabled";
        public static readonly string ControllerFunctionString = "Controller";

        private bool? mHasControllerFunction;
        private string mMaxscriptCallback;
        private string mScriptExecuteValueRefreshed;
        private bool mShouldRefresh;

        /// <summary>
        /// Builds `hasProperty &lt;struct&gt; "&lt;property&gt;"` from the arguments and returns
        /// the boolean result of running it; it detects optional struct members.
        /// </summary>
        public static bool HasProperty(string aProperty, string aStruct)
        {
            return MaxscriptSDK.ExecuteBooleanMaxscriptQuery(MaxscriptSDK.AssembleScript("hasProperty {0} \"{1}\"", aStruct, aProperty));
        }
        public MaxWpfControlBase()
            : base()
        {
            HostEvent           += new EventHandler<HostEventArgs>(HandleHostEventRefresh);
            MaxscriptPushEnabled = true;
            // False matches the field's default, so the setter returns without refreshing; no
            // reads happen until ShouldRefresh is set true.
            ShouldRefresh        = false;
        }

        public override void CopyFrom(Autodesk.Windows.RibbonItem source)
        {
            base.CopyFrom(source);

            MaxWpfControlBase maxControl = source as MaxWpfControlBase;

            if (null == maxControl)
            {
                return;
            }
            // Copying the callback through the property reruns the IsEnabled check and resets the
            // cached scripts for the copy.
            MaxscriptCallback = maxControl.MaxscriptCallback;
        }
        /*******************************/

        [DefaultValue(null)]
        public string MaxscriptCallback
        {
            get
            {
                return mMaxscriptCallback;
            }
            set
            {
                if (value == mMaxscriptCallback)
                {
                    return;
                }
                mMaxscriptCallback = value;

                // Whether the struct declares IsEnabled is queried once per callback change; the
                // controller check and the refresh script are reset to be built lazily.
                HasIsEnabledFunctionDeclared = HasProperty(IsEnabledMaxscriptFunctionName, MaxscriptCallback);
                ClearHasControllerValue();
                mScriptExecuteValueRefreshed = null;
            }
        }

        void HandleHostEventRefresh(object sender, HostEventArgs e)
        {
            var maxEvent = e as MaxHostEventArgs;
            if (null == maxEvent)
            {
                return;
            }
            if (maxEvent.EventType == MaxHostEventArgs.MaxHostEventType.ActionItemButtonRefresh)
            {
                ExecuteValueRefresh();
            }
        }

        /// <summary>
        /// Turning it on triggers an immediate refresh. Turning it off also calls
        /// ExecuteValueRefresh, which returns at once.
        /// </summary>
        public bool ShouldRefresh
        {
            get
            {
                return mShouldRefresh;
            }
            set
            {
                if (value == mShouldRefresh)
                    return;

                mShouldRefresh = value;

                ExecuteValueRefresh();        
            }
        }

        public void ExecuteValueRefresh()
        {
            if (!ShouldRefresh)
            {
                return;
            }
            if (null == MaxscriptCallback)
            {
                return;
            }
            // The refresh script is built once and cached until MaxscriptCallback changes.
            if (null == mScriptExecuteValueRefreshed)
            {
                mScriptExecuteValueRefreshed = MaxscriptSDK.AssembleScript(GetValueFormatString, MaxscriptCallback);
            }
            // ValueRefresh receives script text, not a value; each subclass runs its own typed
            // query on it.
            ValueRefresh(mScriptExecuteValueRefreshed);

            if (HasIsEnabledFunctionDeclared)
            {
                IsEnabled = MaxscriptSDK.ExecuteBooleanMaxscriptQuery(MaxscriptSDK.AssembleScript(IsEnabledFormatString, MaxscriptCallback));
            }
        }

        protected virtual string GetValueFormatString
        {
            get
            {
                return "{0}.GetValue()";
            }
        }
        protected virtual string IsEnabledFormatString
        {
            get
            {
                return "{0}." + IsEnabledMaxscriptFunctionName + "()";
            }
        }

        protected bool HasIsEnabledFunctionDeclared { get; set; }

        /// <summary>
        /// Nothing is sent when the callback is null or empty or pushing is disabled.
        /// </summary>
        public void RunValueChanged(object newValue)
        {
            if (!string.IsNullOrEmpty(MaxscriptCallback) && MaxscriptPushEnabled)
            {
                ExecuteValueChanged(newValue);
            }
        }

        protected virtual void ExecuteValueChanged(object newValue)
        {
            // In the format string, {0} takes the callback name and {1} the new value.
            MaxscriptSDK.ExecuteMaxscriptCommand(MaxscriptSDK.AssembleScript(OnChangedFormatString, MaxscriptCallback, newValue));
        }

        protected bool MaxscriptPushEnabled { get; set; }


        protected virtual string OnChangedFormatString
        {
            get
            {
                return "{0}.Onchanged({1})";
            }
        }

        /// <summary>
        /// The Controller check runs once and is stored in a nullable flag until
        /// ClearHasControllerValue resets it, which the MaxscriptCallback setter does.
        /// </summary>
        bool HasControllerFunction
        {
            get
            {
                if (!mHasControllerFunction.HasValue)
                {
                    mHasControllerFunction =
                    MaxscriptSDK.ExecuteBooleanMaxscriptQuery(
                        MaxscriptSDK.AssembleScript("hasProperty {0} \"{1}\"", 
                                        MaxscriptCallback, ControllerFunctionString));
                }
                return mHasControllerFunction.Value;
            }
        }

        protected void ClearHasControllerValue()
        {
            mHasControllerFunction = null;
        }

        /* this will never be overriden in subclasses, but for safety it's virtual
        */
        protected virtual string CheckForControllerString
        {
            get
            {
                return "getKeyIndex ({0}.{1}()) currentTime";
            }
        }

        /// <summary>
        /// Returns false when the struct has no Controller member. Otherwise it runs getKeyIndex on
        /// the controller at currentTime and returns true only for a positive result; 0 or less
        /// gives false.
        /// </summary>
        public bool HasKeyAtACurrentTime()
        {
            if( !HasControllerFunction )
            {
                return false;
            }
            var testControllerResult = 
                MaxscriptSDK.ExecuteIntMaxscriptQuery(
                        MaxscriptSDK.AssembleScript(CheckForControllerString,
                                    MaxscriptCallback, ControllerFunctionString));
            return 0 < testControllerResult;
        }
    }
}
