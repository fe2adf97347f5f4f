// Stand-in for the ribbon library the host application hands the library: the ribbon itself. It
// is a WPF Control that holds its tabs and hands host events raised on it to every item it holds.
// Its look (Themes/Generic.xaml) shows its tabs, the active tab's panels and their items; a click
// on an item's button runs the item's command. Right-clicking it opens its context menu.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Autodesk.Internal.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Autodesk.Windows
{
    [ContentProperty("Tabs")]
    public class RibbonControl : Control
    {
        #region Dependency properties and events

        public static readonly DependencyProperty RibbonOrientationProperty = DependencyProperty.Register(
            "RibbonOrientation", typeof(Orientation), typeof(RibbonControl), new PropertyMetadata(Orientation.Horizontal));

        public static readonly DependencyProperty ActiveTabProperty = DependencyProperty.Register(
            "ActiveTab", typeof(RibbonTab), typeof(RibbonControl), new PropertyMetadata(null, OnActiveTabChanged));

        public static readonly DependencyProperty ShowPanelTitleInHorizontalRibbonProperty = DependencyProperty.Register(
            "ShowPanelTitleInHorizontalRibbon", typeof(bool), typeof(RibbonControl), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowPanelTitleInVerticalRibbonProperty = DependencyProperty.Register(
            "ShowPanelTitleInVerticalRibbon", typeof(bool), typeof(RibbonControl), new PropertyMetadata(true));

        public static readonly DependencyProperty OffsetTabsProperty = DependencyProperty.Register(
            "OffsetTabs", typeof(bool), typeof(RibbonControl), new PropertyMetadata(false));

        public static readonly DependencyProperty LockModeProperty = DependencyProperty.Register(
            "LockMode", typeof(RibbonLockModes), typeof(RibbonControl), new PropertyMetadata(RibbonLockModes.None));

        /// <summary>
        /// The ribbon a panel frame belongs to; private, set on frames the ribbon floats.
        /// </summary>
        private static readonly DependencyProperty ParentRibbonControlProperty = DependencyProperty.RegisterAttached(
            "ParentRibbonControl", typeof(RibbonControl), typeof(RibbonControl));

        public static readonly RoutedEvent HostEventEvent = EventManager.RegisterRoutedEvent(
            "HostEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RibbonControl));

        #endregion

        private RibbonAutoHideMode mAutoHideMode;

        static RibbonControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonControl), new FrameworkPropertyMetadata(typeof(RibbonControl)));
            EventManager.RegisterClassHandler(typeof(RibbonControl), HostEventEvent, new RoutedEventHandler(HandleHostEventRaised));
            EventManager.RegisterClassHandler(typeof(RibbonControl), ButtonBase.ClickEvent, new RoutedEventHandler(HandleItemClicked));
        }

        /// <summary>
        /// A new ribbon is the current one at once: items read together with it use it before the
        /// host gets it back.
        /// </summary>
        public RibbonControl()
        {
            Tabs = new ObservableCollection<RibbonTab>();
            Tabs.CollectionChanged += HandleTabsChanged;
            IsMainRibbon = true;
            ComponentManager.Ribbon = this;
        }

        #region Events

        /// <summary>
        /// Raised for every host event raised on the ribbon, before the items get it.
        /// </summary>
        public event EventHandler<HostEventArgs> HostEvent;

        public event EventHandler AutoHideModeChanged;

        public event EventHandler<RibbonContextMenuEventArgs> ContextMenuOpened;

        #endregion

        #region Properties

        public ObservableCollection<RibbonTab> Tabs { get; private set; }

        public RibbonTab ActiveTab
        {
            get { return (RibbonTab)GetValue(ActiveTabProperty); }
            set { SetValue(ActiveTabProperty, value); }
        }

        public Orientation RibbonOrientation
        {
            get { return (Orientation)GetValue(RibbonOrientationProperty); }
            set { SetValue(RibbonOrientationProperty, value); }
        }

        public bool ShowPanelTitleInHorizontalRibbon
        {
            get { return (bool)GetValue(ShowPanelTitleInHorizontalRibbonProperty); }
            set { SetValue(ShowPanelTitleInHorizontalRibbonProperty, value); }
        }

        public bool ShowPanelTitleInVerticalRibbon
        {
            get { return (bool)GetValue(ShowPanelTitleInVerticalRibbonProperty); }
            set { SetValue(ShowPanelTitleInVerticalRibbonProperty, value); }
        }

        public bool OffsetTabs
        {
            get { return (bool)GetValue(OffsetTabsProperty); }
            set { SetValue(OffsetTabsProperty, value); }
        }

        public RibbonLockModes LockMode
        {
            get { return (RibbonLockModes)GetValue(LockModeProperty); }
            set { SetValue(LockModeProperty, value); }
        }

        [DefaultValue(RibbonAutoHideMode.None)]
        public RibbonAutoHideMode AutoHideMode
        {
            get
            {
                return mAutoHideMode;
            }
            set
            {
                if (value == mAutoHideMode)
                {
                    return;
                }
                mAutoHideMode = value;
                EventHandler handler = AutoHideModeChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        [DefaultValue(RibbonDock.Top)]
        public RibbonDock Dock { get; set; }

        [DefaultValue(0.0)]
        public double PanelBarMinHeight { get; set; }

        [DefaultValue(true)]
        public bool IsItemTextVisible { get; set; } = true;

        [DefaultValue(false)]
        public bool IsAutoHideEnabledInVerticalOrientation { get; set; }

        [DefaultValue(null)]
        public string AutoHideRule { get; set; }

        [DefaultValue(false)]
        public bool IsBackgroundTabRenderingEnabled { get; set; }

        public bool DiscardCacheOnAutoHideModeChange { get; set; }

        public bool IsMainRibbon { get; set; }

        public bool LockRibbonHeight { get; set; }

        /// <summary>
        /// True while a panel is dragged out of the ribbon; the stand-in ribbon drags nothing.
        /// </summary>
        public bool IsDragging
        {
            get { return false; }
        }

        #endregion

        #region Stand-in internals

        private static void HandleHostEventRaised(object sender, RoutedEventArgs e)
        {
            ((RibbonControl)sender).HandHostEvent((HostEventArgs)e);
        }

        private void HandHostEvent(HostEventArgs e)
        {
            EventHandler<HostEventArgs> handler = HostEvent;
            if (handler != null)
            {
                handler(this, e);
            }

            foreach (RibbonTab tab in Tabs.ToList())
            {
                if (e.StopsHere)
                {
                    return;
                }
                tab.HandHostEvent(e);
            }
        }

        /// <summary>
        /// A click on the button that shows a command item runs the item's command with the item,
        /// when the command allows it, and reports the click to the global command handler.
        /// </summary>
        private static void HandleItemClicked(object sender, RoutedEventArgs e)
        {
            // Buttons inside other items' views (a spinner's arrows) show no command item.
            RibbonCommandItem item = ((FrameworkElement)e.OriginalSource).DataContext as RibbonCommandItem;
            if (item == null)
            {
                return;
            }
            if (item.CommandHandler != null && item.CommandHandler.CanExecute(item))
            {
                item.CommandHandler.Execute(item);
            }
            if (ComponentManager.CommandHandler != null)
            {
                ComponentManager.CommandHandler.Execute(item);
            }
        }

        private void HandleTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (RibbonTab tab in e.OldItems)
                {
                    tab.RibbonControl = null;
                }
            }
            if (e.NewItems != null)
            {
                foreach (RibbonTab tab in e.NewItems)
                {
                    tab.RibbonControl = this;
                    tab.InitializeOnJoining();
                    if (tab.IsActive)
                    {
                        ActiveTab = tab;
                    }
                }
            }
        }

        private static void OnActiveTabChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RibbonTab oldTab = e.OldValue as RibbonTab;
            if (oldTab != null)
            {
                oldTab.IsActive = false;
            }
            RibbonTab newTab = e.NewValue as RibbonTab;
            if (newTab != null)
            {
                newTab.IsActive = true;
            }
        }

        /// <summary>
        /// The ribbon's own context menu: listeners of ContextMenuOpened fill it before it opens.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            if (ContextMenu == null)
            {
                ContextMenu = new ContextMenu();
            }
            EventHandler<RibbonContextMenuEventArgs> handler = ContextMenuOpened;
            if (handler != null)
            {
                handler(this, new RibbonContextMenuEventArgs(RibbonContextMenuTarget.Default, ContextMenu));
            }
            base.OnContextMenuOpening(e);
        }

        #endregion
    }
}
