using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Autodesk.Windows;

namespace WPFCustomControls
{
    /// <summary>
    /// The tab every tab of the ribbon is. It is shown by the user's visibility setting and, when
    /// it is contextual, only while one of its panels is available.
    /// </summary>
    public class MaxRibbonTab : RibbonTab
    {
        #region Constants
        public static readonly string UserVisibilitySettingPropertyName = "UserVisibilitySetting";
        public static readonly string ContextualityPropertyName = "Contextuality";
        public static readonly string ActiveOnTabPropertyName = "ActiveOnTab";
        public static readonly string ShouldSwitchToModifyPanelPropertyName = "ShouldSwitchToModifyPanel";
        public static readonly string BecomeActiveOnVisiblePropertyName = "BecomeActiveOnVisible";
        #endregion

        #region Fields
        private bool mUserVisibilitySetting = true;
        private bool mContextuality;
        private string mActiveOnTab;
        private bool mShouldSwitchToModifyPanel;
        private bool mBecomeActiveOnVisible;
        #endregion

        public MaxRibbonTab()
        {
            this.Panels.CollectionChanged += HandlePanelsChanged;
        }

        #region Properties
        /// <summary>
        /// While set, changes of panel availability leave the tabs as they are; whoever sets it
        /// calls UpdateVisibility once it is done.
        /// </summary>
        public static bool LockAvailability { get; set; }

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
                UpdateVisibility();
            }
        }

        /// <summary>
        /// When true the tab is contextual: it is shown only while one of its panels is available.
        /// </summary>
        [DefaultValue(false)]
        public bool Contextuality
        {
            get
            {
                return mContextuality;
            }
            set
            {
                if (value == mContextuality)
                {
                    return;
                }
                mContextuality = value;
                NotifyPropertyChanged(ContextualityPropertyName);
                UpdateVisibility();
            }
        }

        [DefaultValue(null)]
        public string ActiveOnTab
        {
            get
            {
                return mActiveOnTab;
            }
            set
            {
                if (value == mActiveOnTab)
                {
                    return;
                }
                mActiveOnTab = value;
                NotifyPropertyChanged(ActiveOnTabPropertyName);
            }
        }

        [DefaultValue(false)]
        public bool ShouldSwitchToModifyPanel
        {
            get
            {
                return mShouldSwitchToModifyPanel;
            }
            set
            {
                if (value == mShouldSwitchToModifyPanel)
                {
                    return;
                }
                mShouldSwitchToModifyPanel = value;
                NotifyPropertyChanged(ShouldSwitchToModifyPanelPropertyName);
            }
        }

        /// <summary>
        /// When true the tab becomes the active tab each time it turns from hidden to shown.
        /// </summary>
        [DefaultValue(false)]
        public bool BecomeActiveOnVisible
        {
            get
            {
                return mBecomeActiveOnVisible;
            }
            set
            {
                if (value == mBecomeActiveOnVisible)
                {
                    return;
                }
                mBecomeActiveOnVisible = value;
                NotifyPropertyChanged(BecomeActiveOnVisiblePropertyName);
            }
        }
        #endregion

        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);

            MaxRibbonTab sourceTab = source as MaxRibbonTab;
            if (sourceTab == null)
            {
                return;
            }
            UserVisibilitySetting = sourceTab.UserVisibilitySetting;
            Contextuality = sourceTab.Contextuality;
            ActiveOnTab = sourceTab.ActiveOnTab;
            ShouldSwitchToModifyPanel = sourceTab.ShouldSwitchToModifyPanel;
            BecomeActiveOnVisible = sourceTab.BecomeActiveOnVisible;
        }

        /// <summary>
        /// Shows or hides the tab by the user's setting and, for a contextual tab, by whether any
        /// of its panels is available.
        /// </summary>
        public void UpdateVisibility()
        {
            bool wasVisible = IsVisible;
            IsVisible = UserVisibilitySetting
                && (!Contextuality || Panels.OfType<MaxModelingRibbonPanel>().Any(panel => panel.IsAvailable));

            if (IsVisible && !wasVisible && BecomeActiveOnVisible && RibbonControl != null)
            {
                RibbonControl.ActiveTab = this;
            }
        }

        #region Event Handling
        private void HandlePanelsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (RibbonPanel panel in e.OldItems)
                {
                    panel.PropertyChanged -= HandlePanelPropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (RibbonPanel panel in e.NewItems)
                {
                    panel.PropertyChanged += HandlePanelPropertyChanged;
                }
            }
        }

        private void HandlePanelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MaxModelingRibbonPanel.IsAvailablePropertyName && !LockAvailability)
            {
                UpdateVisibility();
            }
        }
        #endregion
    }
}
