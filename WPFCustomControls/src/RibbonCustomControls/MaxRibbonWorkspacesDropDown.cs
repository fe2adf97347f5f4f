/*
 * A ribbon item listing the application's workspaces and the loaded one for binding. The list
 * comes from CuiUpdater. It is reloaded on CUI updates, on post-workspace-changed notifications
 * and whenever UpdateWorkspacesSignal changes. After each reload from the application,
 * SynchronizeWithApp selects the entry that matches the loaded workspace. A CurrentWorkspace
 * change made outside that sync loads the workspace, while LoadWorkspaceLock suppresses the load
 * during the sync. Dispose detaches the CUI and notification handlers.
 */
using System;

using System.ComponentModel;
using Autodesk.Windows;
using ManagedServices;
using System.Windows.Interop;
using CSharpUtilities;
using System.Collections.ObjectModel;
using UiViewModels.Workspaces;

namespace WPFCustomControls.RibbonCustomControls
{
    public class MaxRibbonWorkspacesDropDown : RibbonItem, IDisposable
    {
        public MaxRibbonWorkspacesDropDown()
            : base()
        {
            // The list is loaded before SynchronizeWithApp, which searches it. PropertyChanged is
            // hooked only afterwards, so the initial selection does not call LoadWorkspace.
            this.UpdateWorkspaces();
            this.LoadWorkspaceLock = false;
            this.MinWidth = 130;
            this.Description = (string) WPFCustomControlsResources.Resources["WorkspacesDescription"];
            this.SynchronizeWithApp();
            this.PropertyChanged += new PropertyChangedEventHandler(this.HandlePropertyChanged);

            CuiUpdater.GetInstance().CUIUpdated += new EventHandler<EventArgs>(this.HandleCuiChange);

            this.Listener = new MaxNotificationListener( MaxNotificationCodes.PostWorkspaceChanged );
            this.Listener.NotificationRaised += new EventHandler<MaxNotificationEventArgs>( this.HandleCuiChange );
        }

        #region Cui Changed
        private MaxNotificationListener Listener { get; set; }

        private void HandleCuiChange(object sender, EventArgs e)
        {
            this.UpdateWorkspaces();
            this.SynchronizeWithApp();
        }

        private void SynchronizeWithApp()
        {
            // The previous lock value is restored in finally rather than set to false, so a sync
            // inside a locked section leaves the lock on.
            var oldLock = this.LoadWorkspaceLock;
            try
            {
                this.LoadWorkspaceLock = true;
                // An exception here or in the loop, for example from a null loaded workspace, is
                // swallowed and leaves the selection unchanged.
                var appWorkspace = CuiUpdater.GetInstance().GetLoadedWorkspace();

                foreach (var ws in this.Workspaces)
                {
                    // The first workspace whose Identifier equals the loaded one is selected; with
                    // no match, CurrentWorkspace keeps its value.
                    if (appWorkspace.Equals(ws.Identifier))
                    {
                        this.CurrentWorkspace = ws;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                this.LoadWorkspaceLock = oldLock;
            }
        }
        #endregion

        private bool LoadWorkspaceLock { get; set; }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MaxRibbonWorkspacesDropDown.CurrentWorkspacePropertyName && !this.LoadWorkspaceLock)
            {
                // A null selection loads nothing.
                if (this.CurrentWorkspace != null)
                {
                    CuiUpdater.GetInstance().LoadWorkspace(this.CurrentWorkspace);
                }
            }
        }

        private MaxActionItem LaunchManagerAction
        {
            get
            {
                // Resolved on first access; a null result is not cached, so the lookup repeats on
                // later reads.
                if (this.mLaunchManagerAction == null)
                {
                    this.mLaunchManagerAction = MaxActionItemResolver.ResolveNativeItem(StringUtilities.GetHashID("Workspace Manager"), StringUtilities.GetHashID("Workspaces"));
                }
                return this.mLaunchManagerAction;
            }
        }
        private MaxActionItem mLaunchManagerAction;

        #region Properties
        /// <summary>
        /// Only a change of the value matters: each flip, to true or to false, reloads the list and
        /// notifies.
        /// </summary>
        public bool UpdateWorkspacesSignal
        {
            get
            {
                return this.mUpdateWorkspacesSignal;
            }
            set
            {
                if (value == this.mUpdateWorkspacesSignal)
                {
                    return;
                }

                this.mUpdateWorkspacesSignal = value;
                this.UpdateWorkspaces();

                this.NotifyPropertyChanged(MaxRibbonWorkspacesDropDown.UpdateWorkspacesSignalPropertyName);
            }
        }
        private bool mUpdateWorkspacesSignal;

        private void UpdateWorkspaces()
        {
            // The collection is replaced, not edited, so bindings see a new Workspaces only when
            // CuiUpdater returns a different instance.
            this.Workspaces = CuiUpdater.GetInstance().GetWorkspaces();
        }

        public ObservableCollection<WorkspaceLoaderItem> Workspaces
        {
            get
            {
                return this.mWorkspaces;
            }
            set
            {
                if (value == this.mWorkspaces)
                {
                    return;
                }

                this.mWorkspaces = value;
                this.NotifyPropertyChanged(MaxRibbonWorkspacesDropDown.WorkspacesPropertyName);
            }
        }
        private ObservableCollection<WorkspaceLoaderItem> mWorkspaces;

        public WorkspaceLoaderItem CurrentWorkspace
        {
            get
            {
                return this.mCurrentWorkspace;
            }
            set
            {
                // Equals is checked only against a non-null current value, so from null any
                // assignment, even null, raises the notification.
                if (this.mCurrentWorkspace != null && this.mCurrentWorkspace.Equals(value))
                {
                    return;
                }

                this.mCurrentWorkspace = value;
                this.NotifyPropertyChanged(MaxRibbonWorkspacesDropDown.CurrentWorkspacePropertyName);
            }
        }
        private WorkspaceLoaderItem mCurrentWorkspace;
        #endregion

        #region Binding Properties
        /// <summary>
        /// Property names; used by data-binding.
        /// </summary>
        public static readonly string UpdateWorkspacesSignalPropertyName = "UpdateWorkspacesSignal";
        public static readonly string WorkspacesPropertyName = "Workspaces";
        public static readonly string CurrentWorkspacePropertyName = "CurrentWorkspace";
        #endregion


        #region IDisposable Members

        /// <summary>
        /// These removals name the same handler as the constructor, so the fresh delegates detach
        /// the original subscriptions.
        /// </summary>
        public void Dispose()
        {
            CuiUpdater.GetInstance().CUIUpdated -= new EventHandler<EventArgs>(this.HandleCuiChange);
            this.Listener.NotificationRaised -= new EventHandler<MaxNotificationEventArgs>( this.HandleCuiChange );
            this.Listener.Dispose();
            this.Listener = null;
        }

        #endregion
    }
}
