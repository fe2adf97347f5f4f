/*
 * Makes a context query whose Value follows a MaxActionItem's IsChecked() result each time
 * RefreshValue runs. The item sits in the ActionItem dependency property. ActionItemCommand builds
 * a MaxActionItemCommand for that item on first read, caches it, and rebuilds it when the item
 * changes. Setting the command writes its item back into ActionItem. CopyFrom copies the item on
 * top of the name and Value that the base copies.
 */
using System.ComponentModel;
using System.Windows;
using ManagedServices;

namespace WPFCustomControls.ContextQueries
{
    /// <summary>
    /// Represents the query for if ActionItem is checked using MaxActionItem.IsChecked().
    /// </summary>
    public class ActionItemIsCheckedContextQuery : ContextQuery
    {
        #region Fields
        /// <summary>
        /// Cached command for ActionItemCommand, valid only while its ActionItem equals the
        /// property; a mismatch makes the getter replace it.
        /// </summary>
        private MaxActionItemCommand mCommand;

        public static readonly DependencyProperty ActionItemProperty = DependencyProperty.Register("ActionItem", typeof(MaxActionItem), typeof(ActionItemIsCheckedContextQuery));

        /// <summary>
        /// Plain string naming the ActionItemCommand CLR property, which has no dependency property
        /// of its own.
        /// </summary>
        public static readonly string ActionItemCommandPropertyName = "ActionItemCommand";
        #endregion

        #region Properties
        [DefaultValue(null)]
        public MaxActionItem ActionItem
        {
            get
            {
                return (MaxActionItem)GetValue(ActionItemProperty);
            }
            set
            {
                SetValue(ActionItemProperty, value);
            }
        }

        [DefaultValue(null)]
        public MaxActionItemCommand ActionItemCommand
        {
            get
            {
                if (null == ActionItem)
                    return null;

                // Rebuilds after ActionItem was set directly, e.g. item A cached, then ActionItem
                // set to B, so the next read wraps B.
                if (null == mCommand || mCommand.ActionItem != ActionItem)
                {
                    mCommand = new MaxActionItemCommand(ActionItem);
                }

                return mCommand;
            }
            set
            {
                mCommand = value;
                if (null != mCommand)
                {
                    // Syncing the item here lets the getter's check match and return this same
                    // command object.
                    ActionItem = mCommand.ActionItem;
                }
                else
                {
                    ActionItem = null;
                }
            }
        }
        #endregion

        #region ContextQuery Override Methods
        public override void CopyFrom(object source)
        {
            base.CopyFrom(source);

            ActionItemIsCheckedContextQuery actionItemIsCheckedContextQuery = source as ActionItemIsCheckedContextQuery;
            if (null == actionItemIsCheckedContextQuery)
                return;

            // Only the item is copied; the command is rebuilt on the next read.
            ActionItem = actionItemIsCheckedContextQuery.ActionItem;
        }

        /// <summary>
        /// Refresh the Value according to ActionItem.IsChecked().
        /// </summary>
        public override void RefreshValue()
        {
            // With no item, Value keeps its previous result, which is the base default true if it
            // was never set.
            if (null != ActionItem)
            {
                Value = ActionItem.IsChecked();
            }
        }
        #endregion
    }
}
