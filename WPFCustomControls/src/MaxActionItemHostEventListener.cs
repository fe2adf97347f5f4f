/*
 * Copies a MaxActionItem's enabled and checked state onto its ribbon item and command.
 * SynchronizeWithoutCache queries the action directly and is used when a synchronizer is attached.
 * Later ActionItemButtonRefresh host events go through Synchronize, which stores each action's
 * enabled and checked values in two static dictionaries shared by every listener, so several
 * ribbon items bound to one action query it only once. Stored values are reused unchanged until
 * ClearCache empties both dictionaries.
 */
using System.Collections.Generic;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using ManagedServices;

namespace WPFCustomControls
{
    internal class MaxActionItemHostEventListener
    {
        /// <summary>
        /// Keyed by action instance, so lookups depend on MaxActionItem's equality; entries stay
        /// until ClearCache runs.
        /// </summary>
        static readonly Dictionary<MaxActionItem, bool> IsCheckedCache = new Dictionary<MaxActionItem, bool>();
        static readonly Dictionary<MaxActionItem, bool> IsEnabledCache = new Dictionary<MaxActionItem, bool>();

        internal static void ClearCache()
        {
            IsCheckedCache.Clear();
            IsEnabledCache.Clear();
        }

        internal void SynchronizeWithoutCache(RibbonCommandItem item)
        {
            var commandItem = item.CommandHandler as MaxActionItemCommand;
            if (null == commandItem)
            {
                return;
            }
            var action = commandItem.ActionItem;
            if (null == action)
            {
                return;
            }

            // Enabled is passed before checked, matching the parameter order of ApplyValues.
            ApplyValues(item, commandItem, action.IsEnabled(), action.IsChecked());
        }

        internal static void Synchronize(RibbonCommandItem item)
        {
            var commandItem = item.CommandHandler as MaxActionItemCommand;
            if (null == commandItem)
            {
                return;
            }
            var action = commandItem.ActionItem;
            if (null == action)
            {
                return;
            }

            ApplyValues(item, commandItem, 
                        MaxActionItemHostEventListener.IsEnabledWithCache(action),
                        MaxActionItemHostEventListener.IsCheckedWithCache(action));       
        }

        /// <summary>
        /// On a miss the action is queried and the result stored. Later calls for the same action
        /// return the stored value even if the action has changed: a first call stores true, the
        /// action is then disabled, and a second call still returns true until ClearCache.
        /// </summary>
        private static bool IsEnabledWithCache(MaxActionItem action)
        {
            bool returnValue = false;
            if (!IsEnabledCache.TryGetValue(action, out returnValue))
            {
                returnValue = action.IsEnabled();
                IsEnabledCache[action] = returnValue;
            }
            return returnValue;
        }

        private static bool IsCheckedWithCache(MaxActionItem action)
        {
            bool returnValue = false;
            if (!IsCheckedCache.TryGetValue(action, out returnValue))
            {
                returnValue = action.IsChecked();
                IsCheckedCache[action] = returnValue;
            }
            return returnValue;
        }

        /// <summary>
        /// The command gate and item.IsEnabled are set together so the ribbon item and CanExecute
        /// agree. Toggle buttons take the checked state through CheckState, other command items
        /// through IsChecked.
        /// </summary>
        private static void ApplyValues(RibbonCommandItem item, MaxActionItemCommand command, bool newIsEnabled, bool newIsChecked)
        {
            command.IsMaxCommandEnabled = newIsEnabled;
            item.IsEnabled              = newIsEnabled;

            var toggleButtonItem = item as RibbonToggleButton;
            if ( null != toggleButtonItem )
            {
                toggleButtonItem.CheckState = newIsChecked;
            }
            else
            {
                item.IsChecked = newIsChecked;
            }
        }

        /// <summary>
        /// Ignores senders that are not command items and events that are not MaxHostEventArgs;
        /// only the ActionItemButtonRefresh type triggers a cached resync.
        /// </summary>
        internal void SynchronizeActionStates(object sender, HostEventArgs e)
        {
            var item = sender as RibbonCommandItem;
            var maxEvent = e as MaxHostEventArgs;
            if ( null == item || null == maxEvent )
            {
                return;
            }

            if (maxEvent.EventType == MaxHostEventArgs.MaxHostEventType.ActionItemButtonRefresh)
            {
                Synchronize(item);
            }
        }
    }
}
