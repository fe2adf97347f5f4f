// Stand-in for the ribbon library the host application hands the library: its internal and
// private namespaces (host event arguments, tooltips, themes, panel frames and content UIDs).
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    /// <summary>
    /// An event the host raises on the ribbon, which hands it to every item it holds.
    /// </summary>
    public class HostEventArgs : RoutedEventArgs
    {
        private readonly bool mStopIfHandled;

        /// <param name="stopIfHandled">Stop handing the event on once a handler handles it.</param>
        public HostEventArgs(bool stopIfHandled)
        {
            mStopIfHandled = stopIfHandled;
        }

        internal bool StopsHere
        {
            get { return mStopIfHandled && Handled; }
        }
    }

    public class ToolTip : System.Windows.Controls.ToolTip
    {
    }

    public enum Theme
    {
        Light,
        Dark
    }

    /// <summary>
    /// A set of ribbon brushes and styles, read from a theme file.
    /// </summary>
    public class ThemeDictionary : ResourceDictionary
    {
    }

    public static class Themes
    {
        /// <summary>
        /// The custom theme in use, if any.
        /// </summary>
        public static ThemeDictionary ThemeDictionary { get; set; }

        public static Theme Light
        {
            get { return Theme.Light; }
        }

        public static Theme Dark
        {
            get { return Theme.Dark; }
        }
    }

    /// <summary>
    /// A window that shows the panels it is given, by title.
    /// </summary>
    [ContentProperty("Panels")]
    public class RibbonPanelFrame : Window
    {
        public RibbonPanelFrame()
        {
            Panels = new ObservableCollection<RibbonPanel>();
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.ToolWindow;
            ShowInTaskbar = false;
            Content = new ItemsControl() { ItemsSource = Panels, DisplayMemberPath = "Source.Title", Margin = new Thickness(8) };
        }

        /// <summary>
        /// Raised for frames the ribbon floats on its own. The stand-in ribbon floats none, so it
        /// keeps no handlers.
        /// </summary>
        public static event EventHandler OrphanPanelFrameCreated
        {
            add { }
            remove { }
        }

        public ObservableCollection<RibbonPanel> Panels { get; private set; }

        public static RibbonPanelFrame CreateInstance()
        {
            return new RibbonPanelFrame();
        }

        public void ShowWindow()
        {
            Show();
        }

        /// <summary>
        /// Lets go of the panels once the frame is closed.
        /// </summary>
        public void Dispose()
        {
            Panels.Clear();
        }
    }
}

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Ribbon content that carries a unique id, which bindings and lookups refer to it by.
    /// </summary>
    public interface IRibbonContentUid
    {
        string UID { get; set; }
    }
}
