using System.Windows.Automation.Peers;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// Overrides the DataGrid OnCreateAutomationPeer. Workaround for performance problem
    /// </summary>
    class RibbonCustomizationDataGrid : Microsoft.Windows.Controls.DataGrid
    {
        /// <summary>
        /// No automation peer is built, so UI Automation clients cannot see this grid.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return null;
        }
    }
}
