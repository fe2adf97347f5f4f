using System;
using Autodesk.Windows;

namespace WPFCustomControls.ContextQueries
{
    /// <summary>
    /// A query about one panel: true while that panel is available.
    /// </summary>
    public class RibbonPanelContextQuery : ContextQuery
    {
        #region Fields
        /// <summary>
        /// Used only while Panel is not set; lets ResolvePanelByUid find the panel later.
        /// </summary>
        private string mPanelUid;
        #endregion

        #region Properties
        public RibbonPanel Panel { get; set; }

        /// <summary>
        /// The panel's UID, which is what is saved; a loaded query finds its panel by it.
        /// </summary>
        public string PanelUid
        {
            get
            {
                return Panel != null ? Panel.UID : mPanelUid;
            }
            set
            {
                mPanelUid = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Finds Panel by its UID in the current ribbon, when Panel is not set yet.
        /// </summary>
        public void ResolvePanelByUid()
        {
            MaxRibbonControl ribbon = ComponentManager.Ribbon as MaxRibbonControl;
            if (Panel == null && !string.IsNullOrEmpty(mPanelUid) && ribbon != null)
            {
                Panel = ribbon.FindItemByUid(new Guid(mPanelUid)) as RibbonPanel;
            }
        }

        /// <summary>
        /// The copy refers to the same panel; RibbonUtilities points it at the copied panel when a
        /// whole tree is copied.
        /// </summary>
        public override void CopyFrom(object source)
        {
            base.CopyFrom(source);

            RibbonPanelContextQuery panelQuery = source as RibbonPanelContextQuery;
            if (panelQuery == null)
            {
                return;
            }
            Panel = panelQuery.Panel;
            mPanelUid = panelQuery.mPanelUid;
        }

        public override void RefreshValue()
        {
            ResolvePanelByUid();
            MaxModelingRibbonPanel panel = Panel as MaxModelingRibbonPanel;
            Value = panel != null && panel.IsAvailable;
        }
        #endregion
    }
}
