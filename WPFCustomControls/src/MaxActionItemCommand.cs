/*
 * Wraps a MaxActionItem as a ribbon command handler and, through a static constructor, hooks
 * ribbon item initialization so that command items using this handler get a state synchronizer
 * and, when they have no images, icons taken from the UI theme folder. ToString writes the command
 * back out as a XAML markup-extension string, using a macro form or a native id form. Execute and
 * CanExecute forward to the wrapped action. IsMaxCommandEnabled gates CanExecute, and the
 * synchronizer keeps it in step with the action's enabled state.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Autodesk.Windows;
using ManagedServices;
using System.Windows.Media.Imaging;

namespace WPFCustomControls
{
    public class MaxActionItemCommand : MaxBaseCommand
    {
        private static readonly string XamlMacroFormatString;
        private static readonly string XamlNativeFormatString;

        /// <summary>
        /// A static constructor runs before the type is first used, so the ItemInitialized
        /// subscription exists only once some code has touched MaxActionItemCommand.
        /// </summary>
        static MaxActionItemCommand()
        {
            // Doubled braces are literal braces in string.Format, so prefix "wcc", name "Foo" and
            // category "Bar" give "{wcc:ActionItem MacroName=Foo, MacroCategory=Bar}".
            XamlMacroFormatString  = "{{{0}:ActionItem MacroName={1}, MacroCategory={2}}}";
            XamlNativeFormatString = "{{{0}:ActionItem ActionId={1}, TableId={2}}}";
            ComponentManager.ItemInitialized += AddActionItemSynchronizer;
        }

        /// <summary>
        /// Runs for every initialized ribbon item and ignores items that are not RibbonCommandItem;
        /// the synchronizer is attached before the icon lookup.
        /// </summary>
        private static void AddActionItemSynchronizer(object sender, RibbonItemEventArgs e)
        {
            if (!(e.Item is RibbonCommandItem))
            {
                return;
            }

            var item = e.Item as RibbonCommandItem;
            MaxActionItemCommand.AddSynchonizer(item);

            MaxActionItemCommand.ResolveLegacyIcon(item);
        }

        /// <summary>
        /// Icons are looked up only when the item has neither a small nor a large image, so images
        /// set in the ribbon definition take precedence. Items whose handler is not a
        /// MaxActionItemCommand are left alone.
        /// </summary>
        internal static void ResolveLegacyIcon(RibbonCommandItem commandItem)
        {
            if (null != commandItem.Image || null != commandItem.LargeImage)
            {
                return;
            }

            MaxActionItemCommand maxCommand = commandItem.CommandHandler as MaxActionItemCommand;
            if( null == maxCommand )
            {
                return;
            }

            string main_icons_directory = System.IO.Path.Combine(PathSDK.GetUiThemePath(), 
                                                    "Icons", "Main");
            new Uri(PathSDK.GetUiThemePath());
            // The resolver supplies a file name for size 16 and then for size 32, each joined onto
            // <theme path>/Icons/Main; a file that does not exist leaves that image null.
            string requested_filename = MaxActionItemResolver.GetActionIconFilename(maxCommand.ActionItem, 16);
            requested_filename = System.IO.Path.Combine(main_icons_directory, requested_filename);

            commandItem.Image = SetImageFileBasedOnAction( requested_filename );

            requested_filename = MaxActionItemResolver.GetActionIconFilename(maxCommand.ActionItem, 32);
            requested_filename = System.IO.Path.Combine(main_icons_directory, requested_filename);

            commandItem.LargeImage = SetImageFileBasedOnAction( requested_filename );

            // Only when both sizes are missing does it fall back to the action's own Image, which
            // is used for both the small and the large slot.
            if( null == commandItem.Image && null == commandItem.LargeImage )
            {
                commandItem.Image = maxCommand.ActionItem.Image;
                commandItem.LargeImage = maxCommand.ActionItem.Image;
            }
        }

        /// <summary>
        /// Returns null for a missing file. Otherwise it decodes the first frame with OnLoad
        /// caching, so the file is read fully at creation, and freezes the image so other threads
        /// can use it.
        /// </summary>
        private static ImageSource SetImageFileBasedOnAction(string potentialIconFile)
        {
            ImageSource resultingSource = null;
            if ( System.IO.File.Exists(potentialIconFile) )
            {
                resultingSource = BitmapDecoder.Create(new Uri(potentialIconFile, UriKind.Absolute),
                                                       BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                resultingSource.Freeze();
            }
            return resultingSource;
        }

        /// <summary>
        /// Handlers of other types are skipped. Each call creates a new listener and subscribes it
        /// to HostEvent, so calling twice for one item adds two listeners. The item is made
        /// checkable, and its enabled and checked state are read straight from the action,
        /// bypassing the shared cache.
        /// </summary>
        public static void AddSynchonizer(RibbonCommandItem item)
        {
            if (!(item.CommandHandler is MaxActionItemCommand))
            {
                return;
            }
            var synchronizer = new MaxActionItemHostEventListener();
            item.HostEvent += new EventHandler<Autodesk.Internal.Windows.HostEventArgs>(synchronizer.SynchronizeActionStates);
            item.IsCheckable = true;
            synchronizer.SynchronizeWithoutCache(item);
        }
        private bool mIsMaxCommandEnabled = true;

        public MaxActionItemCommand(MaxActionItem aActionItem)
        {
            mActionItem = aActionItem;
        }

        public MaxActionItem ActionItem
        {
            get { return mActionItem; }
        }

        MaxActionItem mActionItem;

        /// <summary>
        /// A new value raises CanExecuteChanged so bound controls query CanExecute again; assigning
        /// the same value does nothing.
        /// </summary>
        public bool IsMaxCommandEnabled
        {
            get
            {
                return mIsMaxCommandEnabled;
            }
            set
            {
                if (value == mIsMaxCommandEnabled)
                    return;
                mIsMaxCommandEnabled = value;
                OnCanExecuteChanged();
            }
        }


        /// <summary>
        /// A null action falls back to the default object text. Macros are written by name and
        /// category, other actions by Id and TableId.
        /// </summary>
        public override string ToString()
        {
            if (null == ActionItem)
            {
                return base.ToString();
            }

            if (ActionItem.IsMacro)
            {
                return string.Format(XamlMacroFormatString,
                                Customization.RibbonSerializationWriter.WpfCustomControlsPrefix,
                                 ActionItem.MacroName, ActionItem.MacroCategory);                    
            }
            return string.Format(XamlNativeFormatString, 
                Customization.RibbonSerializationWriter.WpfCustomControlsPrefix,
                                    ActionItem.Id, ActionItem.TableId);
        }

        public override void Execute(object parameter)
        {
            ActionItem.Execute();
        }

        /// <summary>
        /// The command can run only when an action is present and the enabled gate is set; the
        /// parameter is ignored.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return ((ActionItem != null) && IsMaxCommandEnabled);
        }
    }
}
