// Stand-in for the host application's workspaces: an in-memory list, one of which is loaded.
using System;
using System.Collections.ObjectModel;

namespace UiViewModels.Workspaces
{
    public class WorkspaceLoaderItem
    {
        public WorkspaceLoaderItem()
        {
            Identifier = Guid.NewGuid();
        }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public Guid Identifier { get; private set; }
    }

    public class CuiUpdater
    {
        private static readonly CuiUpdater sInstance = new CuiUpdater();

        private readonly ObservableCollection<WorkspaceLoaderItem> mWorkspaces = new ObservableCollection<WorkspaceLoaderItem>();
        private WorkspaceLoaderItem mLoadedWorkspace;

        public static CuiUpdater GetInstance()
        {
            return sInstance;
        }

        /// <summary>
        /// Raised when the user interface changes, as when a workspace is loaded.
        /// </summary>
        public event EventHandler<EventArgs> CUIUpdated;

        /// <summary>
        /// The host's workspaces; this list itself, so workspaces added to it are the host's.
        /// </summary>
        public ObservableCollection<WorkspaceLoaderItem> GetWorkspaces()
        {
            return mWorkspaces;
        }

        /// <summary>
        /// The Identifier of the loaded workspace, or null before one is loaded.
        /// </summary>
        public object GetLoadedWorkspace()
        {
            return mLoadedWorkspace == null ? (object)null : mLoadedWorkspace.Identifier;
        }

        public void LoadWorkspace(WorkspaceLoaderItem workspace)
        {
            foreach (WorkspaceLoaderItem item in mWorkspaces)
            {
                item.IsActive = item == workspace;
            }
            mLoadedWorkspace = workspace;

            EventHandler<EventArgs> handler = CUIUpdated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
