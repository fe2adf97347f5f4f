/*
 * Builds a fixed list of three workspace entries, with the second marked active, and exposes it
 * through Items without reading anything from the application.
 */
using System.Collections.Generic;

using UiViewModels.Workspaces;

namespace WPFCustomControls.RibbonCustomControls
{
    class SampleWorkspaceData
    {
        public SampleWorkspaceData()
        {
            var list = new List<WorkspaceLoaderItem>();
            list.Add(new WorkspaceLoaderItem() { Name = "item 1"  });
            list.Add(new WorkspaceLoaderItem() { Name = "item 2", IsActive = true });
            list.Add(new WorkspaceLoaderItem() { Name = "item 3"} );

            this.Items = list;
        }

        public List<WorkspaceLoaderItem> Items { get; private set; }
    }
}
