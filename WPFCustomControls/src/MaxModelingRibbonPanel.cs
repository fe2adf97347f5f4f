using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Markup;
using Autodesk.Windows;

namespace WPFCustomControls
{
    /// <summary>
    /// The panel every tab of the ribbon holds. It is shown while the user's visibility setting
    /// and its availability both allow it, and it knows whether it changed since the ribbon last
    /// loaded or saved.
    /// </summary>
    public class MaxModelingRibbonPanel : RibbonPanel
    {
        #region Constants
        public static readonly string IsAvailablePropertyName = "IsAvailable";
        public static readonly string UserVisibilitySettingPropertyName = "UserVisibilitySetting";
        public static readonly string ActionItemIndexPropertyName = "ActionItemIndex";
        #endregion

        #region Fields
        private bool mIsAvailable = true;
        private bool mUserVisibilitySetting = true;
        private int mActionItemIndex;
        private RibbonPanelSource mWatchedSource;
        #endregion

        public MaxModelingRibbonPanel()
        {
            this.PropertyChanged += HandlePropertyChanged;
        }

        #region Properties
        /// <summary>
        /// Whether the panel applies in the current context; the panel's Available condition
        /// drives it through a reverse binding.
        /// </summary>
        [DefaultValue(true)]
        public bool IsAvailable
        {
            get
            {
                return mIsAvailable;
            }
            set
            {
                if (value == mIsAvailable)
                {
                    return;
                }
                mIsAvailable = value;
                NotifyPropertyChanged(IsAvailablePropertyName);
            }
        }

        [DefaultValue(true)]
        public bool UserVisibilitySetting
        {
            get
            {
                return mUserVisibilitySetting;
            }
            set
            {
                if (value == mUserVisibilitySetting)
                {
                    return;
                }
                mUserVisibilitySetting = value;
                NotifyPropertyChanged(UserVisibilitySettingPropertyName);
            }
        }

        /// <summary>
        /// The number, 0 to 20, that the floating frame looks panels up by.
        /// </summary>
        [DefaultValue(0)]
        public int ActionItemIndex
        {
            get
            {
                return mActionItemIndex;
            }
            set
            {
                if (value == mActionItemIndex)
                {
                    return;
                }
                mActionItemIndex = value;
                NotifyPropertyChanged(ActionItemIndexPropertyName);
            }
        }

        /// <summary>
        /// Set by any change of the panel's properties, of its source, or of the item lists
        /// below it. The ribbon clears it once loaded and after saving.
        /// </summary>
        public bool IsDirty { get; set; }
        #endregion

        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);

            MaxModelingRibbonPanel sourcePanel = source as MaxModelingRibbonPanel;
            if (sourcePanel == null)
            {
                return;
            }
            IsAvailable = sourcePanel.IsAvailable;
            UserVisibilitySetting = sourcePanel.UserVisibilitySetting;
            ActionItemIndex = sourcePanel.ActionItemIndex;
        }

        #region Change Tracking
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsDirty = true;

            if (e.PropertyName == IsAvailablePropertyName || e.PropertyName == UserVisibilitySettingPropertyName)
            {
                IsVisible = UserVisibilitySetting && IsAvailable;
            }
            else if (e.PropertyName == "Source")
            {
                WatchLists(mWatchedSource, false);
                mWatchedSource = Source;
                WatchLists(mWatchedSource, true);
            }
        }

        private void HandleListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;

            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    WatchLists(item, false);
                }
            }
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    WatchLists(item, true);
                }
            }
        }

        /// <summary>
        /// Follows the item lists of the content, through the properties their [ContentProperty]
        /// names, and starts or stops watching each for changes.
        /// </summary>
        private void WatchLists(object content, bool watch)
        {
            if (content == null)
            {
                return;
            }

            foreach (ContentPropertyAttribute attribute in RibbonUtilities.GetContentAttributes(content.GetType()))
            {
                INotifyCollectionChanged list = content.GetType().GetProperty(attribute.Name).GetValue(content, null) as INotifyCollectionChanged;
                if (list == null)
                {
                    continue;
                }

                list.CollectionChanged -= HandleListChanged;
                if (watch)
                {
                    list.CollectionChanged += HandleListChanged;
                }
                foreach (object item in (IEnumerable)list)
                {
                    WatchLists(item, watch);
                }
            }
        }
        #endregion
    }
}
