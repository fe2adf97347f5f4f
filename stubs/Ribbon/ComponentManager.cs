// Stand-in for the ribbon library the host application hands the library: the global ribbon
// state, the ribbon's event arguments and its small types.
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Internal.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Holds the ribbon the host shows, the global command handler, the theme and the tooltip
    /// settings, and raises the ribbon's static events.
    /// </summary>
    public static class ComponentManager
    {
        private static readonly ToolTipSettings sToolTipSettings = new ToolTipSettings();

        /// <summary>
        /// The ribbon the host shows: the ribbon made last, unless the host sets another.
        /// </summary>
        public static RibbonControl Ribbon { get; set; }

        /// <summary>
        /// The command every ribbon item also reports its clicks to.
        /// </summary>
        public static ICommand CommandHandler { get; set; }

        public static Theme CurrentTheme { get; set; }

        public static ToolTipSettings ToolTipSettings
        {
            get { return sToolTipSettings; }
        }

        /// <summary>
        /// The host's main window, which floating frames are owned by.
        /// </summary>
        public static IntPtr ApplicationWindow { get; set; }

        /// <summary>
        /// Raised when a ribbon tooltip opens. The stand-in ribbon draws no tooltips, so it keeps
        /// no handlers.
        /// </summary>
        public static event EventHandler ToolTipOpened
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Raised for every ribbon item once it is initialized.
        /// </summary>
        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;

        internal static void RaiseItemInitialized(RibbonItem item)
        {
            EventHandler<RibbonItemEventArgs> handler = ItemInitialized;
            if (handler != null)
            {
                handler(null, new RibbonItemEventArgs(item));
            }
        }
    }

    public class ToolTipSettings
    {
        public const string IsEnabledPropertyName = "IsEnabled";
        public const string ShowOnDisabledPropertyName = "ShowOnDisabled";
        public const string InitialShowDelayPropertyName = "InitialShowDelay";
        public const string ShowDurationPropertyName = "ShowDuration";

        public ToolTipSettings()
        {
            IsEnabled = true;
            InitialShowDelay = 400;
            ShowDuration = 5000;
        }

        public bool IsEnabled { get; set; }

        public bool ShowOnDisabled { get; set; }

        /// <summary>
        /// In milliseconds.
        /// </summary>
        public int InitialShowDelay { get; set; }

        /// <summary>
        /// In milliseconds.
        /// </summary>
        public int ShowDuration { get; set; }
    }

    public class RibbonItemEventArgs : EventArgs
    {
        public RibbonItemEventArgs(RibbonItem item)
        {
            Item = item;
        }

        public RibbonItem Item { get; private set; }
    }

    public class RibbonContextMenuEventArgs : EventArgs
    {
        public RibbonContextMenuEventArgs(RibbonContextMenuTarget target, ContextMenu contextMenu)
        {
            Target = target;
            ContextMenu = contextMenu;
        }

        /// <summary>
        /// What was right-clicked.
        /// </summary>
        public RibbonContextMenuTarget Target { get; private set; }

        /// <summary>
        /// The menu about to open; handlers may add to it.
        /// </summary>
        public ContextMenu ContextMenu { get; private set; }
    }

    public class RibbonItemToolTipEventArgs : EventArgs
    {
        public RibbonItemToolTipEventArgs(RibbonItem item, bool isFirstTime)
        {
            Item = item;
            IsFirstTime = isFirstTime;
        }

        public RibbonItem Item { get; private set; }

        /// <summary>
        /// True the first time the item's tooltip opens.
        /// </summary>
        public bool IsFirstTime { get; private set; }
    }

    public class RibbonToolTip
    {
        public string Title { get; set; }
    }

    /// <summary>
    /// Names a tooltip by its key in the resource dictionary file at Source.
    /// </summary>
    public class UriKey
    {
        public UriKey(Uri source, string key)
        {
            Source = source;
            Key = key;
        }

        public Uri Source { get; private set; }

        public string Key { get; private set; }
    }

    public enum RibbonDock
    {
        Top,
        Left,
        Right,
        Bottom,
        Floating
    }

    public enum RibbonAutoHideMode
    {
        None,
        AutoHide
    }

    [Flags]
    public enum RibbonLockModes
    {
        None = 0,
        PopupOpen = 1
    }

    [Flags]
    public enum RibbonItemResizeStyles
    {
        None = 0,
        Grow = 1
    }

    public enum RibbonItemSize
    {
        Standard,
        Large
    }

    public enum RibbonImageSize
    {
        Standard,
        Large
    }

    public enum RibbonContextMenuTarget
    {
        Default
    }
}
