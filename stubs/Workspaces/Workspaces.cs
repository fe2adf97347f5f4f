// Stand-in for the host application's workspaces: an in-memory list that the host fills, one of
// which is loaded.
using System;
using System.Collections.Generic;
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

        private readonly List<WorkspaceLoaderItem> mWorkspaces = new List<WorkspaceLoaderItem>();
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
        /// The host's side: adds a workspace to the host's workspaces.
        /// </summary>
        public void AddWorkspace(WorkspaceLoaderItem workspace)
        {
            mWorkspaces.Add(workspace);
        }

        /// <summary>
        /// A new list of the host's workspaces on each call; what a caller does to it stays its own.
        /// </summary>
        public ObservableCollection<WorkspaceLoaderItem> GetWorkspaces()
        {
            return new ObservableCollection<WorkspaceLoaderItem>(mWorkspaces);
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
