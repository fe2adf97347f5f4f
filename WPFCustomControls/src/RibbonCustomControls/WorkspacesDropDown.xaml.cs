/*
 * Code-behind for a workspace combo box control whose root element's DataContext is the control
 * itself. Its items, current workspace, update signal and two commands are dependency properties
 * for the host to bind. Before a left click opens the enabled combo box, the handler flips
 * UpdateSourceSignal so that a bound source can refresh the items. It then puts back the
 * previously current workspace, adding it to Items if the refresh left it out.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using UiViewModels.Workspaces;
using System.Windows.Input;

namespace WPFCustomControls.RibbonCustomControls
{
    public partial class WorkspacesDropDown : UserControl
    {
        public WorkspacesDropDown()
        {
            InitializeComponent();
            this.RootElement.DataContext = this;

            // A preview handler runs before the combo box handles the click itself, so the refresh
            // happens before the list opens.
            this.MainCombo.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(HandlePreviewLeftButtonDown);
        }
    
        private void HandlePreviewLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
            // if we are disabled, then just return
            if (!this.IsEnabled || !this.MainCombo.IsEnabled)
            {
                return;
            }

            // if the dropdown is already opened, then don't worry about it
            if (this.MainCombo.IsDropDownOpen)
            {
                return;
            }

            // if the dropdown is not open, and we are trying to click it, perform an update
            // so that the dropdown is the current content of the file
            var mCurrentWorkspace = this.CurrentWorkspace;
            // The selection is read just before this flip so it can be put back if refreshing
            // Items changes it. Flipping, rather than setting true, makes the value change on
            // every click.
            this.UpdateSourceSignal = !this.UpdateSourceSignal;
            // With no current workspace there is nothing to add.
            if (mCurrentWorkspace != null && !this.Items.Contains(mCurrentWorkspace))
            {
                // the user has saved an 'untitled' workspace, so allow it to be added to the dropdown
                this.Items.Add(mCurrentWorkspace);
            }
            // Setting it back restores the selection from before the click; it comes after the Add
            // so that the item is already in the list when it is selected.
            this.CurrentWorkspace = mCurrentWorkspace;
        }


        #region Properties
        /// <summary>
        /// The default collection is one instance, shared by every WorkspacesDropDown whose Items
        /// is never set, so an Add on it reaches all of them.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty
            = DependencyProperty.Register("Items",
                                         typeof(ObservableCollection<WorkspaceLoaderItem>),
                                         typeof(WorkspacesDropDown),
                                         new PropertyMetadata( new ObservableCollection<WorkspaceLoaderItem>() ) );


        public ObservableCollection<WorkspaceLoaderItem> Items
        {
            get { return (ObservableCollection<WorkspaceLoaderItem>) GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so it defaults to null.
        /// </summary>
        public static readonly DependencyProperty CurrentWorkspaceProperty
            = DependencyProperty.Register(  "CurrentWorkspace",
                                            typeof(WorkspaceLoaderItem),
                                            typeof(WorkspacesDropDown ) );


        public WorkspaceLoaderItem CurrentWorkspace
        {
            get { return (WorkspaceLoaderItem)GetValue(CurrentWorkspaceProperty); }
            set { SetValue(CurrentWorkspaceProperty, value); }
        }

        /// <summary>
        /// The value has no meaning of its own; only its changes matter.
        /// </summary>
        public static readonly DependencyProperty UpdateSourceSignalProperty
            = DependencyProperty.Register("UpdateSourceSignal",
                                         typeof(bool),
                                         typeof(WorkspacesDropDown ));


        public bool UpdateSourceSignal
        {
            get { return (bool)GetValue(UpdateSourceSignalProperty); }
            set { SetValue(UpdateSourceSignalProperty, value); }
        }

        /// <summary>
        /// Neither command is used in this code-behind.
        /// </summary>
        public static readonly DependencyProperty LaunchManagerCommandProperty
            = DependencyProperty.Register("LaunchManagerCommand",
                                         typeof(ICommand),
                                         typeof(WorkspacesDropDown ));


        public ICommand LaunchManagerCommand
        {
            get { return (ICommand)GetValue(LaunchManagerCommandProperty); }
            set { SetValue(LaunchManagerCommandProperty, value); }
        }

        public static readonly DependencyProperty ResetWorkspaceCommandProperty
            = DependencyProperty.Register("ResetWorkspaceCommand",
                                         typeof(ICommand),
                                         typeof(WorkspacesDropDown ));


        public ICommand ResetWorkspaceCommand
        {
            get { return (ICommand)GetValue(ResetWorkspaceCommandProperty); }
            set { SetValue(ResetWorkspaceCommandProperty, value); }
        }
        #endregion


     


    }
}
