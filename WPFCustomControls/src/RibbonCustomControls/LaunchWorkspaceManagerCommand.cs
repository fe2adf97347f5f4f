/*
 * A command that looks up the native action identified by the hashes of two names and runs it; if
 * the lookup returns null, nothing happens.
 */
using ManagedServices;
using CSharpUtilities;

namespace WPFCustomControls.RibbonCustomControls
{
    class LaunchWorkspaceManagerCommand : GenericCommand
    {
        public override void Execute(object parameter)
        {
            var item = MaxActionItemResolver.ResolveNativeItem( StringUtilities.GetHashID("Workspace Manager"), StringUtilities.GetHashID( "Workspaces" ) );
                                                                                        
            if (item != null)
            {
                item.Execute();
            }
        }
    }
}
