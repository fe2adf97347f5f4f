using Autodesk.Internal.Windows;
using Autodesk.Private.Windows;
using Autodesk.Windows;
using ManagedServices;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using WPFCustomControls.ContextQueries;
using WPFCustomControls.Customization;

namespace WPFCustomControls
{
    /// <summary>
    /// A RibbonControl that knows how to be customized.
    /// </summary>
    public class MaxRibbonControl : Autodesk.Windows.RibbonControl
    {
        #region Fields

        /// <summary>
        /// Positive gap used for Top and Left docking, which pushes the tooltip away from the
        /// ribbon toward the workspace.
        /// </summary>
        private const double TopLeftToolTipOffset = 15.0;
        /// <summary>
        /// Negative gap used for Bottom and Right docking, which pulls the tooltip back toward the
        /// workspace in the opposite direction.
        /// </summary>
        private const double BottomRightToolTipOffset = -30.0;

        /// <summary>
        /// The name of the property for accessing, setting and displaying the list of ribbon extension files that have been processed and integrated into this ribbon.
        /// </summary>
        public static readonly string ProcessedExtensionFilesPropertyName = "ProcessedExtensionFiles";

        /// <summary>
        /// The dependency property for tracking the horizontal auto hide mode indepedently from the internal property used by the Ribbon UI.
        /// </summary>
        /// <remarks>
        /// This is necessary because when the Ribbon is oriented horizontally, the users vertical setting could matter if the ribbon is rotated, and visa versa.
        /// </remarks>
        public static readonly DependencyProperty UserHorizontalAutoHideModeProperty = DependencyProperty.Register("UserHorizontalAutoHideMode", typeof(RibbonAutoHideMode), typeof(MaxRibbonControl), new PropertyMetadata(default(RibbonAutoHideMode)));

        /// <summary>
        /// The dependency property for tracking the vertical auto hide mode indepedently from the internal property used by the Ribbon UI.
        /// </summary>
        /// <remarks>
        /// This is necessary because when the Ribbon is oriented horizontally, the users vertical setting could matter if the ribbon is rotated, and visa versa.
        /// </remarks>
        public static readonly DependencyProperty UserVerticalAutoHideModeProperty = DependencyProperty.Register("UserVerticalAutoHideMode", typeof(RibbonAutoHideMode), typeof(MaxRibbonControl), new PropertyMetadata(default(RibbonAutoHideMode)));

        /// <summary>
        /// The file extension for files containing .cui ribbon data.
        /// </summary>
        public static readonly string CuiFrameExtention = ".cuix";

        /// <summary>
        /// The file extension for files containing ribbon data.
        /// </summary>
        public static readonly string RibbonSchemeExtention = ".ribbon";

        /// <summary>
        /// The file extension for files.
        /// </summary>
        public static readonly string XamlExtension = ".xaml";

        /// <summary>
        /// The filename of the files containing the Modeling ribbon data.
        /// </summary>
        public static readonly string ModelingRibbonFilename = "MaxModelingRibbon.xaml";

        /// <summary>
        /// The filename of the files containing the Modeling ribbon data.
        /// </summary>
        public static readonly string DefaultModelingRibbonFilename = "DefaultModelingRibbon.xaml";

        /// <summary>
        /// The filepath of the ExtraResources file
        /// </summary>
        public static readonly string ExtraResourcesFilepath = "ExtraResources.xaml";

        /// <summary>
        /// The name of the folder that holds the extension files
        /// </summary>
        public static readonly string ExtensionsFolder = "Extensions";

        /// <summary>
        /// Delimiter used when parsing strings representing Uris for files that have been processed.
        /// </summary>
        private static readonly string UriDelimiter = "|";

        /// <summary>
        /// The unique notifier that will be used by ribbon Buttons to raise their events as MAXScript.
        /// </summary>
        private static MaxGlobalRibbonCommandNotifier sCommandNotifier = new MaxGlobalRibbonCommandNotifier();

        /// <summary>
        /// Counter that is never allowed to go negative (see SuspendUpdates). It is only reached
        /// through that property.
        /// </summary>
        private int mSuspendUpdates;

        #endregion // Fields

        /// <summary>
        /// Static Constructor
        /// </summary>
        static MaxRibbonControl()
        {
            // These are registered as class handlers, so they run for every instance before any
            // instance-level Loaded handlers.
            EventManager.RegisterClassHandler(typeof(MaxRibbonControl), FrameworkElement.LoadedEvent, new RoutedEventHandler(HandleLoaded));
            EventManager.RegisterClassHandler(typeof(MaxRibbonControl), FrameworkElement.UnloadedEvent, new RoutedEventHandler(HandleUnloaded));

            // Allows for global tooltip customization. 
            // This makes it possible to customize the offset per-ribbon with the Dock property on RibbonControl.
            ComponentManager.ToolTipOpened += HandleGlobalToolTipOpened;
        }

        #region Class Methods

        private static void HandleGlobalToolTipOpened(object sender, EventArgs e)
        {
            Autodesk.Internal.Windows.ToolTip tooltip = sender as Autodesk.Internal.Windows.ToolTip;
            // Only the global ribbon is adjusted, and only while the mouse is over it, because
            // every offset below is measured from the mouse position inside that ribbon.
            if (tooltip == null || ComponentManager.Ribbon == null || !ComponentManager.Ribbon.IsMouseOver)
            {
                return;
            }

            Point ribPos = System.Windows.Input.Mouse.GetPosition(ComponentManager.Ribbon);
            // A null result means the tooltip does not belong to a ribbon panel, so its placement
            // is left unchanged.
            RibbonPanelControl tipTarget = FindRibbonPanelControl(tooltip.PlacementTarget);
            // Only handle if we are displaying a tip for the ribbon panel.
            if (tipTarget == null)
            {
                return;
            }

            tooltip.Placement = DetermineTooltipPlacement((RibbonControl)ComponentManager.Ribbon);
            Point tipPos = System.Windows.Input.Mouse.GetPosition(tooltip.PlacementTarget);
            // Update the offset based on the docking position    
            if (RibbonDock.Top == ComponentManager.Ribbon.Dock || RibbonDock.Floating == ComponentManager.Ribbon.Dock)
            {
                // The ribbon for Autodesk.Windows uses a rendering mode based on this property instead of the Visibility of the tooltip.
                tooltip.Placement = PlacementMode.MousePoint;
                // With Top or Floating docking, the tooltip is pushed down from the mouse point to
                // just below the ribbon's bottom edge. For example, with an ActualHeight of 120
                // and the mouse at Y 40, the offset is 120 - 40 + 15 = 95, so the tip opens 15
                // units below the ribbon.
                tooltip.VerticalOffset = ((Autodesk.Windows.RibbonControl)ComponentManager.Ribbon).ActualHeight - ribPos.Y + TopLeftToolTipOffset;
                // Cancels the mouse's X within the panel, so the tip lines up with the panel's
                // left edge and does not follow the cursor.
                tooltip.HorizontalOffset = -tipPos.X;
            }
            else if (RibbonDock.Left == ComponentManager.Ribbon.Dock)
            {
                // The ribbon for Autodesk.Windows uses a rendering mode based on this property instead of the Visibility of the tooltip.
                tooltip.Placement = PlacementMode.MousePoint;
                // Left docking mirrors the Top case on the other axis. For example, with an
                // ActualWidth of 80 and the mouse at X 30, the offset is 80 - 30 + 15 = 65, so the
                // tip opens 15 units to the right of the ribbon.
                tooltip.HorizontalOffset = ((Autodesk.Windows.RibbonControl)ComponentManager.Ribbon).ActualWidth - ribPos.X + TopLeftToolTipOffset;
                tooltip.VerticalOffset = -tipPos.Y;
            }
            else if (RibbonDock.Bottom == ComponentManager.Ribbon.Dock)
            {
                // Bottom docking keeps the Top placement chosen by DetermineTooltipPlacement. For
                // example, with the mouse at Y 20 the offset is -30 - 20 = -50, which lifts the
                // tip clear of the pointer.
                tooltip.VerticalOffset = BottomRightToolTipOffset - ribPos.Y;
            }
            else if (RibbonDock.Right == ComponentManager.Ribbon.Dock)
            {
                // Right docking keeps the Left placement. The negative offset moves the tip
                // further left by 30 plus the mouse's X within the ribbon.
                tooltip.HorizontalOffset = BottomRightToolTipOffset - ribPos.X;
            }
        }

        /// <summary>
        /// Walks up the visual tree from the target and returns the nearest RibbonPanelControl
        /// ancestor. The target itself is not tested. Returns null for a null target or when the
        /// root is reached without finding one.
        /// </summary>
        private static RibbonPanelControl FindRibbonPanelControl(DependencyObject target)
        {
            if (target == null)
            {
                return null;
            }

            RibbonPanelControl panelControl = null;
            while (panelControl == null)
            {
                target = VisualTreeHelper.GetParent(target);
                if (target == null)
                {
                    break;
                }
                panelControl = target as RibbonPanelControl;
            }

            return panelControl;
        }

        #endregion // Class Methods

        #region Constructors
        List<MaxNotificationListener> mNotificationListenerList = new List<MaxNotificationListener>();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public MaxRibbonControl()
        {
            IsDirty = false;
            ProcessedExtensionList = new List<Uri>();
            this.ReverseBindingStorage = new ReverseBindingStorage();

            // The command notifier is static and shared by every ribbon. It is reassigned only
            // when some other handler has replaced it.
            if (sCommandNotifier != ComponentManager.CommandHandler)
            {
                ComponentManager.CommandHandler = sCommandNotifier;
            }

            // This subscription is removed in OnUnloaded and added again in OnLoaded, so a
            // control that is unloaded and then loaded again still receives script notifications.
            sCommandNotifier.MaxscriptExecuted += new EventHandler<MaxRibbonItemEventArgs>(this.HandleMaxscriptExecuted);
            // The order matters: the refresh event is raised before HandleInitialized, which is
            // where extension tabs are added and change tracking begins.
            this.Initialized += new EventHandler(HandleEventAndUpdate);
            this.Initialized += new EventHandler(HandleInitialized);

            this.Loaded += new RoutedEventHandler(HandleInstanceLoaded);

            // These defaults are set before Initialized fires. AdjustingPanels stays true until
            // HandleInitialized clears it.
            DiscardCacheOnAutoHideModeChange = false;
            AdjustingPanels = true;
            IsMainRibbon = true;
            SaveOnUnload = true;
            LockRibbonHeight = false;

            // The custom theme is optional. A missing or broken file leaves the library's default
            // theme in place, because any failure here is swallowed.
            string themePath = System.IO.Path.Combine(PathSDK.GetDirectoryPath(PathSDK.DirectoryID.EXTRAFILE), "CustomRibbonTheme.xaml");
            if (System.IO.File.Exists(themePath))
            {
                try
                {
                    Autodesk.Internal.Windows.Themes.ThemeDictionary = ((ResourceDictionary)XamlBuilder.ReadXamlFile(themePath))["ThemeDictionary"] as Autodesk.Internal.Windows.ThemeDictionary;
                    // Matches the ribbon theme to the application's light or dark colour theme.
                    if (MaxColorManager.Instance.AppColorTheme == MaxColorManager.ColorTheme.Dark)
                    {
                        ComponentManager.CurrentTheme = Autodesk.Internal.Windows.Themes.Dark;
                    }
                    else
                    {
                        ComponentManager.CurrentTheme = Autodesk.Internal.Windows.Themes.Light;
                    }
                }
                catch (Exception)
                {
                }
            }

            this.ToolTipOpening += new ToolTipEventHandler(HandleRibbonControlToolTipOpening);
            this.ToolTipClosing += new ToolTipEventHandler(HandleMainToolTipClosing);
            this.IsMainToolTipOpen = false;
        }

        private void HandleInstanceLoaded(object sender, RoutedEventArgs e)
        {
            // Tab and panel changes made while loading do not count as user edits. Clearing the
            // flags here lets Save skip writing an unchanged layout.
            this.IsDirty = false;
            ClearPanelDirtyFlags();
        }

        private void HandleRibbonControlToolTipOpening(object sender, ToolTipEventArgs e)
        {

            // Only the ribbon registered globally, and only when its ToolTip is a WPF ToolTip,
            // gets its main tooltip repositioned.
            if (ComponentManager.Ribbon == null || this != ComponentManager.Ribbon || ComponentManager.Ribbon.ToolTip == null || !(ComponentManager.Ribbon.ToolTip is System.Windows.Controls.ToolTip))
            {
                return;
            }

            var mousePosition = System.Windows.Input.Mouse.GetPosition(this);
            System.Windows.Controls.ToolTip tooltip = (System.Windows.Controls.ToolTip)this.ToolTip;
            if (tooltip != null)
            {

                tooltip.Placement = DetermineTooltipPlacement(this);
                // Update the offset based on the docking position        
                if (this.Dock == RibbonDock.Top || RibbonDock.Left == this.Dock)
                {
                    tooltip.VerticalOffset = TopLeftToolTipOffset;
                    tooltip.HorizontalOffset = TopLeftToolTipOffset;
                }
                else
                {
                    tooltip.VerticalOffset = BottomRightToolTipOffset;
                    tooltip.HorizontalOffset = BottomRightToolTipOffset;
                }

                // The tooltip is anchored to the global ribbon, so the offsets above are measured
                // from it.
                tooltip.PlacementTarget = ComponentManager.Ribbon;
            }

            this.IsMainToolTipOpen = true;
        }

        private void HandleMainToolTipClosing(object sender, ToolTipEventArgs e)
        {
            this.IsMainToolTipOpen = false;
        }
        public bool IsMainToolTipOpen { get; set; }
        #endregion // Constructors

        /// <summary>
        /// Works out where a tooltip opens from the docking side, so it appears away from the
        /// screen edge the ribbon is docked to. Top and Left use MousePoint, and any other dock,
        /// such as Floating, uses Bottom.
        /// </summary>
        private static PlacementMode DetermineTooltipPlacement(RibbonControl control)
        {
            PlacementMode placementMode;
            switch (control.Dock)
            {
                case RibbonDock.Bottom:
                    placementMode = PlacementMode.Top;
                    break;
                case RibbonDock.Right:
                    placementMode = PlacementMode.Left;
                    break;
                case RibbonDock.Top:
                case RibbonDock.Left:
                    placementMode = PlacementMode.MousePoint;
                    break;
                default:
                    placementMode = PlacementMode.Bottom;
                    break;
            }

            return placementMode;
        }

        /// <summary>
        /// The unique list of ribbon extension files that have already been processed.
        /// </summary>
        public List<Uri> ProcessedExtensionList
        {
            get;
            private set;
        }

        /// <summary>
        /// The names of the ribbon extension files that have already been processed.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string ProcessedExtensionFiles
        {
            get
            {
                // The list is stored as one string joined with "|". A Uri that itself contains "|"
                // would be split apart when read back in.
                string[] entries = ProcessedExtensionList.Select(u => u.ToString()).ToArray();
                // Mimic file system. This lets us avoid (accidentally) using the flighty Uri serialization.
                return string.Join(UriDelimiter, entries);
            }
            set
            {
                // Empty entries are dropped, so an empty string gives an empty list. A null value
                // throws here.
                string[] entries = value.Split(new string[] { UriDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                ProcessedExtensionList = new List<Uri>(entries.Select(s => new Uri(s, UriKind.RelativeOrAbsolute)));
            }
        }

        /// <summary>
        /// Gets or sets the desired horizontal auto hide mode.
        /// </summary>
        /// <value>The user auto hide mode.</value>
        /// <remarks>
        /// <para>UseHorizontalAutoHideMode and UserVerticalAutoHideMode act as a backing store for the internal value of the <see cref="Autodesk.Windows.RibbonControl.AutoHideMode"/> corresponding to the horizontal and vertical orientation
        /// of the ribbon.  If the ribbon has been altered to be vertically oriented, then the user's vertical auto hide mode will replace the <see cref="Autodesk.Windows.RibbonControl.AutoHideMode"/>.</para>
        /// <para>This allows us to track the two modes independently for use with serialization.</para>
        /// </remarks>
        public RibbonAutoHideMode UserHorizontalAutoHideMode
        {
            // This is stored separately from AutoHideMode so that the mode for the other
            // orientation survives a rotation.
            get { return (RibbonAutoHideMode)GetValue(UserHorizontalAutoHideModeProperty); }
            set { SetValue(UserHorizontalAutoHideModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the desired vertical auto hide mode.
        /// </summary>
        /// <value>The user auto hide mode.</value>
        /// <remarks>
        /// <para>UseHorizontalAutoHideMode and UserVerticalAutoHideMode act as a backing store for the internal value of the <see cref="Autodesk.Windows.RibbonControl.AutoHideMode"/> corresponding to the horizontal and vertical orientation
        /// of the ribbon.  If the ribbon has been altered to be vertically oriented, then the user's vertical auto hide mode will replace the <see cref="Autodesk.Windows.RibbonControl.AutoHideMode"/>.</para>
        /// <para>This allows us to track the two modes independently for use with serialization.</para>
        /// </remarks>
        public RibbonAutoHideMode UserVerticalAutoHideMode
        {
            get { return (RibbonAutoHideMode)GetValue(UserVerticalAutoHideModeProperty); }
            set { SetValue(UserVerticalAutoHideModeProperty, value); }
        }

        internal MaxModelingRibbonPanel FindPanelByName(string name)
        {
            foreach (RibbonTab tab in this.Tabs)
            {
                // Every panel is cast to MaxModelingRibbonPanel. A panel of any other type throws
                // InvalidCastException instead of being skipped.
                foreach (MaxModelingRibbonPanel panel in tab.Panels)
                {
                    // Returns the first panel whose source name matches. Later panels with the
                    // same name are never reached.
                    if (name == panel.Source.Name)
                    {
                        return panel;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when UidMap has not been built (it is built on load) or when the guid is
        /// unknown.
        /// </summary>
        internal object FindItemByUid(Guid guid)
        {
            object item = null;
            if (UidMap != null)
            {
                IRibbonContentUid contentUid = null;
                // TryGetValue leaves contentUid null when the guid is not found.
                UidMap.TryGetValue(guid, out contentUid);
                item = contentUid;
            }

            return item;
        }

        /// <summary>
        /// Manage faster access to LibraryGroup or Command Asssociation Items
        /// </summary>
        private Dictionary<Guid, IRibbonContentUid> UidMap { get; set; }

        #region XamlWriter

        void HandleInitialized(object sender, EventArgs e)
        {
            // Clearing this flag allows the launch panels to be adjusted from now on.
            this.AdjustingPanels = false;

            // The Autodesk.Windows.RibbonTooltipBehavior class doesn't use the appropriated code to set the values in the elements. 
            // So lets just manually do it.
            Binding binding = new Binding(ToolTipSettings.IsEnabledPropertyName);
            binding.Source = ComponentManager.ToolTipSettings;
            this.SetBinding(ToolTipService.IsEnabledProperty, binding);
            binding = new Binding(ToolTipSettings.ShowOnDisabledPropertyName);
            binding.Source = ComponentManager.ToolTipSettings;
            this.SetBinding(ToolTipService.ShowOnDisabledProperty, binding);
            binding = new Binding(ToolTipSettings.InitialShowDelayPropertyName);
            binding.Source = ComponentManager.ToolTipSettings;
            this.SetBinding(ToolTipService.InitialShowDelayProperty, binding);
            binding = new Binding(ToolTipSettings.ShowDurationPropertyName);
            binding.Source = ComponentManager.ToolTipSettings;
            this.SetBinding(ToolTipService.ShowDurationProperty, binding);

            // The Aero theme dictionary is merged first, then the ExtraResources file from the
            // ribbon config folder. Later dictionaries win when keys collide.
            this.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/PresentationFramework.Aero;V3.0.0.0;31bf3856ad364e35;component\\themes/aero.normalcolor.xaml", UriKind.Absolute) });
            this.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(System.IO.Path.Combine(PathSDK.GetRibbonConfigPath(), ExtraResourcesFilepath), UriKind.Absolute) });

            // The order matters: extension tabs must already be in Tabs before tooltips are
            // assigned, and tracking starts last so these additions do not mark the ribbon dirty.
            IntegrateRibbonExtensions();
            InitializeToolTipDictionary();
            InitializeToolTips(this);

            // The mode is applied before the change handler is attached, so restoring it does not
            // write the value back or set IsDirty.
            RestoreAutoHideMode();
            this.AutoHideModeChanged += new EventHandler(HandleAutoHideModeChanged);
            DependencyPropertyDescriptor dpdRibbonOrientation = DependencyPropertyDescriptor.FromProperty(
                RibbonControl.RibbonOrientationProperty,
                typeof(Autodesk.Windows.RibbonControl));
                // OnLoaded removes and re-adds this same handler, so adding it once here does not
                // leave two subscriptions.
                dpdRibbonOrientation.AddValueChanged(this, HandleRibbonOrientationChanged);

            // Track Changes
            SetupDirtyDetectionHandlers();
        }

        private void SetupDirtyDetectionHandlers()
        {
            this.Tabs.CollectionChanged += HandleTabCollectionChanged;
            foreach (RibbonTab tab in this.Tabs)
            {
                AddPanelTrackers(tab);
            }
        }

        private void AddPanelTrackers(RibbonTab tab)
        {
            // A tab added later gets the same tracker through HandleTabCollectionChanged, so panel
            // changes on any tab mark the ribbon dirty.
            tab.Panels.CollectionChanged += HandlePanelCollectionChanged;
        }

        private void RemovePanelTrackers(RibbonTab tab)
        {
            tab.Panels.CollectionChanged -= HandlePanelCollectionChanged;
        }

        private bool IsDirty { get; set; }

        private void HandleTabCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
            if (e.Action == NotifyCollectionChangedAction.Add 
                || e.Action == NotifyCollectionChangedAction.Replace)
            {
                // NewItems is only populated for Add and Replace. A Reset action marks the ribbon
                // dirty but neither adds nor removes any trackers.
                foreach (RibbonTab tab in e.NewItems)
                {
                    AddPanelTrackers(tab);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove
                || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (RibbonTab tab in e.OldItems)
                {
                    RemovePanelTrackers(tab);
                }
            }
        }

        private void HandlePanelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
        }

        // Called when the ribbon becomes rotated.
        private void HandleRibbonOrientationChanged(object sender, EventArgs e)
        {
            // Handles restoring the user's preferred ribbon mode if the orientation changes.
            RestoreAutoHideMode();
        }

        /// <summary>
        /// Applies the stored mode for the current orientation. This is called when the ribbon
        /// initializes and whenever its orientation changes.
        /// </summary>
        private void RestoreAutoHideMode()
        {
            if (this.RibbonOrientation == Orientation.Horizontal)
            {
                this.AutoHideMode = UserHorizontalAutoHideMode;
            }
            else
            {
                this.AutoHideMode = UserVerticalAutoHideMode;
            }
        }

        /// <summary>
        /// Saves the current mode into whichever user property belongs to the current orientation,
        /// then marks the layout for saving.
        /// </summary>
        private void HandleAutoHideModeChanged(object sender, EventArgs e)
        {
            // Handles storing the user's preferred ribbon setting so that we can save this data.
            if (this.RibbonOrientation == Orientation.Horizontal)
            {
                this.UserHorizontalAutoHideMode = this.AutoHideMode;
            }
            else
            {
                this.UserVerticalAutoHideMode = this.AutoHideMode;
            }
            IsDirty = true;
        }

        /// <summary>
        /// Manage the tooltips
        /// </summary>
        ResourceDictionary ToolTipDictionary { get; set; }
        /// <summary>
        /// Built once per process from the tooltip path. UriKey entries refer to this Uri so the
        /// tooltip can be looked up later.
        /// </summary>
        static readonly Uri TooltipDictionaryUri = new Uri(Path.Combine(PathSDK.GetTooltipPath(), "ToolTips.xaml"), UriKind.Absolute);
        private void InitializeToolTipDictionary()
        {
            ToolTipDictionary = null;
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings { CloseInput = true };
                // Disposing the reader releases the file handle once loading ends. If loading
                // fails, the dictionary stays null and tooltip setup is skipped.
                using (XmlReader reader = XmlReader.Create(TooltipDictionaryUri.AbsoluteUri, settings))
                {
                    ToolTipDictionary = (ResourceDictionary)XamlReader.Load(reader);
                }
            }
            catch (Exception)
            {
            }
        }

        internal static string ExtensionsFolderPath
        {
            get { return System.IO.Path.Combine(PathSDK.GetRibbonConfigPath(), ExtensionsFolder); }
        }

        private void IntegrateRibbonExtensions()
        {
            if (!System.IO.Directory.Exists(ExtensionsFolderPath))
            {
                // Nothing to see here, move along.
                return;
            }

            // When we open and close the configurator, we need to reload the extension files
            // so that we don't get the serialized/uri relative path to get in sync.
            string[] xamlFiles = System.IO.Directory.GetFiles(ExtensionsFolderPath, "*"+XamlExtension, System.IO.SearchOption.AllDirectories);
            foreach (string path in xamlFiles)
            {
                Uri relativeUri = WPFCustomControls.Customization.RibbonSerializationWriter.ConvertToRelativeUri(new Uri(path));
                if (!ProcessedExtensionList.Contains(relativeUri))
                {
                    ProcessedExtensionList.Add(relativeUri);
                }
                ProcessXamlExtensionFile(path);
            }
        }

        private void ProcessXamlExtensionFile(string filePath)
        {
            ResourceDictionary extensionResources = null;
            try
            {
                extensionResources = XamlBuilder.ReadXamlFile(filePath) as ResourceDictionary;
            }
            catch (Exception exception)
            {
                // A file that fails to load is reported to the user, then skipped. Loading carries
                // on with the remaining extension files.
                MessageBox.Show(string.Format(WPFCustomControlsResources.Resources["ExtensionsLoadErrorMessageFormat"].ToString(), filePath, exception), WPFCustomControlsResources.Resources["ExtensionsLoadErrorTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }

            if (extensionResources == null)
            {
                return;
            }

            foreach (object extension in extensionResources.Values)
            {
                if (extension is ResourceDictionary)
                {
                    foreach (System.Collections.DictionaryEntry resource in (ResourceDictionary)extension)
                    {
                        // Entries from nested dictionaries are copied into this control's
                        // resources. A later entry with the same key overwrites an earlier one.
                        this.Resources[resource.Key] = resource.Value;
                    }

                    continue;
                }

                if (extension is RibbonTab)
                {
                    RibbonTab tab = (RibbonTab)extension;
                    // Tabs are matched by name: a tab whose name already exists is ignored, so the
                    // first tab loaded wins.
                    if (!Tabs.Any(existingTab => existingTab.Name == tab.Name))
                    {
                        Tabs.Add(tab);
                    }
                }
            }
        }


        /// <summary>
        /// Walks an object tree by way of its XAML content property, dictionary values and
        /// collections, and assigns tooltips to every RibbonItem found. Nothing happens without a
        /// tooltip dictionary.
        /// </summary>
        private void InitializeToolTips(object target)
        {
            if (target == null || ToolTipDictionary == null)
            {
                return;
            }

            RibbonItem item = target as RibbonItem;
            if (item != null)
            {
                InitializeRibbonItemToolTip(item);
            }

            Type targetType = target.GetType();
            foreach (ContentPropertyAttribute contentProperty in targetType.GetCustomAttributes(typeof(ContentPropertyAttribute), true))
            {
                System.Reflection.PropertyInfo info = targetType.GetProperty(contentProperty.Name);
                if (null != info)
                {
                    InitializeToolTips(info.GetValue(target, null));
                }
            }

            ResourceDictionary resourceDictionary = target as ResourceDictionary;
            if (resourceDictionary != null)
            {
                InitializeToolTips(resourceDictionary.Values);
                return;
            }

            System.Collections.ICollection collection = target as System.Collections.ICollection;
            if (collection != null)
            {
                foreach (object childTarget in collection)
                {
                    InitializeToolTips(childTarget);
                }
            }
        }

        private void InitializeRibbonItemToolTip(RibbonItem item)
        {
            // An existing tooltip is never overwritten here. Only UpdateRibbonItemToolTip replaces
            // one.
            if (item != null && item.ToolTip == null)
            {
                UpdateRibbonItemToolTip(item);
            }
        }

        public void UpdateRibbonItemToolTip(RibbonItem item)
        {
            if (item != null
                && !string.IsNullOrEmpty(item.Id)
                && ToolTipDictionary != null)
            {
                // The Id key is checked first. The UID is used only when no entry matches the Id.
                if (ToolTipDictionary.Contains(item.Id))
                {
                    item.ToolTip = new UriKey(TooltipDictionaryUri, item.Id);
                }
                else if (ToolTipDictionary.Contains(item.UID))
                {
                    item.ToolTip = new UriKey(TooltipDictionaryUri, item.UID);
                }
            }
        }

        /// <summary>
        /// Gets or sets the hosting user control.
        /// </summary>
        /// <value>The host user control.</value>
        [System.ComponentModel.DefaultValue(null)]
        public UserControl HostUserControl { get; set; }

        #endregion // XamlWriter

        #region RibbonCustomized
        /// <summary>
        /// Allows the control to request that the Ribbon update itself
        /// mainly because some state changed that affects the availability
        /// of Ribbon items.
        /// </summary>
        public void RaiseActionItemButtonRefreshEvent()
        {
            // Skipped entirely while a render is running.
            if (AppSDK.IsRenderActive())
                return;

            // Saved so the previous lock state is put back even if raising the event throws.
            bool currentLock = MaxRibbonTab.LockAvailability;

            try
            {
                MaxHostEventArgs e = new MaxHostEventArgs(true) { EventType = MaxHostEventArgs.MaxHostEventType.ActionItemButtonRefresh, RoutedEvent = RibbonControl.HostEventEvent, Source = this };
                // Availability stays locked while the host event runs, so tabs do not update one
                // at a time. Visibility is applied once, in finally.
                MaxRibbonTab.LockAvailability = true;
                this.RaiseEvent(e);
                MaxActionItemHostEventListener.ClearCache();
            }
            catch (Exception)
            {
            }
            finally
            {
                MaxRibbonTab.LockAvailability = currentLock;

                foreach (RibbonTab tab in this.Tabs)
                {
                    ((MaxRibbonTab)tab).UpdateVisibility();
                }
            }
        }

        /// <summary>
        /// Is the system loading.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public static bool IsLoading { get; set; }

        private string GetTempConfigurationPath()
        {
            return System.IO.Path.Combine(PathSDK.GetDirectoryPath(PathSDK.DirectoryID.EXTRAFILE), TempModelingConfigFilename);
        }


        private bool IsAnyPanelDirty()
        {
            // Each panel is cast with "as". A panel that is not a MaxModelingRibbonPanel becomes
            // null, and reading IsDirty on it throws.
            return this.Tabs.SelectMany(tab => tab.Panels, (tab, panel) => panel as MaxModelingRibbonPanel).Any(panel => panel.IsDirty);
        }

        public void ClearPanelDirtyFlags()
        {
            this.Tabs.SelectMany(tab => tab.Panels, (tab, panel) => panel as MaxModelingRibbonPanel).ToList().ForEach(panel => panel.IsDirty = false);
        }

        public void Save(string configPath)
        {
            // Saving is skipped when the marker file exists, while loading is in progress, and
            // when neither the ribbon nor any panel has changed.
            if (ShouldNotPersistConfiguration() || IsLoading
                || (!IsDirty && !IsAnyPanelDirty()))
            {
                return;
            }

            RibbonSerializationWriter writer = new RibbonSerializationWriter();
            string extensionsFolder = null;

            writer.Save(this, configPath, ref extensionsFolder);

            // Flags are cleared only after the write returns. If the writer throws, they stay set
            // and a later call tries again.
            IsDirty = false;
            ClearPanelDirtyFlags();
        }

        public ReverseBindingStorage ReverseBindingStorage
        {
            get;
            private set;
        }

        private void RestoreBindings()
        {
            // AdjustingPanels is forced on while bindings are restored and put back afterwards,
            // even on an early return.
            bool isAdjustingPanels = AdjustingPanels;
            try
            {
                AdjustingPanels = true;
                // Only run this if there are extensions
                if (this.Resources == null)
                    return;

                foreach (System.Collections.DictionaryEntry entry in (ResourceDictionary)this.Resources)
                {
                    ReverseBinding rebind = entry.Value as ReverseBinding;
                    if (rebind != null)
                    {
                        RibbonContextHelper.Instance.RestoreBinding(rebind);
                        // The resource key has to be a Guid string, otherwise the Guid constructor
                        // throws.
                        rebind.Key = new Guid(entry.Key.ToString());
                    }
                }
            }
            finally
            {
                AdjustingPanels = isAdjustingPanels;
            }
        }

        public ICollection<MaxModelingRibbonPanel> FindActionItemPanel(int index)
        {
            // Every panel is cast directly. A panel that is not a MaxModelingRibbonPanel throws
            // here.
            return this.Tabs.SelectMany(tab => tab.Panels, (tab, panel) => new { tab = tab, panel = panel }).Where(e => ((MaxModelingRibbonPanel)e.panel).ActionItemIndex == index).Select(e => e.panel as MaxModelingRibbonPanel).ToList();
        }
        #endregion // RibbonCustomized

        #region Initialization
        /// <summary>
        /// File that users can place in their config directory to block saving to the config file.
        /// </summary>
        private static readonly string DoNotPersistFilename = "DoNotPersistRibbon.txt";
        /// <summary>
        /// Temporary configuration file used for comparing the ribbon after restore to the current ribbon.
        /// </summary>
        private static readonly string TempModelingConfigFilename = "__temp.Config.xml";

        private bool ShouldNotPersistConfiguration()
        {
            // The marker file's contents are ignored; the file only has to exist for saving to be
            // blocked.
            return File.Exists(Path.Combine(PathSDK.GetDirectoryPath(PathSDK.DirectoryID.EXTRAFILE), DoNotPersistFilename));
        }
        #endregion

        #region Event Handling

        static void HandleLoaded(object sender, RoutedEventArgs e)
        {
            ((MaxRibbonControl)sender).OnLoaded(e);
        }

        protected virtual void OnLoaded(RoutedEventArgs e)
        {
            if (!IsMainRibbon)
            {
                IsMainRibbon = true;
            }

            // The map is rebuilt on every load and set to null on unload.
            UidMap = RibbonUtilities.BuildUidMap(this);

            // The constructor subscribed already, so the handler is removed before it is added.
            sCommandNotifier.MaxscriptExecuted -= new EventHandler<MaxRibbonItemEventArgs>(this.HandleMaxscriptExecuted);
            sCommandNotifier.MaxscriptExecuted += new EventHandler<MaxRibbonItemEventArgs>(this.HandleMaxscriptExecuted);

            // Changes to modify-panel and scene selection invalidate the host, so button states
            // get redrawn.
            var buttonEnabledListener = new MaxNotificationListener(MaxNotificationCodes.ModifyPanelSelectionChanged);
            buttonEnabledListener.NotificationRaised += this.HandleNotificationRaised;
            mNotificationListenerList.Add(buttonEnabledListener);

            buttonEnabledListener = new MaxNotificationListener(MaxNotificationCodes.SceneSelectionChanged);
            buttonEnabledListener.NotificationRaised += this.HandleNotificationRaised;
            mNotificationListenerList.Add(buttonEnabledListener);

            this.ContextMenuOpened += HandleContextMenuOpened;

            DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(
                    RibbonControl.ActiveTabProperty,
                    typeof(Autodesk.Windows.RibbonControl));
            if (dependencyPropertyDescriptor != null)
            {
                dependencyPropertyDescriptor.AddValueChanged(this, HandleActiveTabChanged);
            }

            RestoreBindings();
            Autodesk.Windows.ComponentManager.ToolTipOpened += HandleToolTipOpened;

            DependencyPropertyDescriptor dpdRibbonOrientation = DependencyPropertyDescriptor.FromProperty(
                RibbonControl.RibbonOrientationProperty,
                typeof(Autodesk.Windows.RibbonControl));
            // But don't add it more than once
            dpdRibbonOrientation.RemoveValueChanged(this, HandleRibbonOrientationChanged);
            dpdRibbonOrientation.AddValueChanged(this, HandleRibbonOrientationChanged);


            // Make sure the image resources are loaded.
            RibbonUtilities.FixImageLoading(this);
        }

        private void HandleToolTipOpened(object sender, EventArgs e)
        {
            RibbonItemToolTipEventArgs toolTipEventArgs = e as RibbonItemToolTipEventArgs;
            if (toolTipEventArgs == null || !toolTipEventArgs.IsFirstTime)
            {
                return;
            }

            RibbonToolTip toolTip = toolTipEventArgs.Item.ToolTip as RibbonToolTip;
            if (toolTip == null)
            {
                return;
            }

            // The item's Name is used first and its Text second. An existing title is kept.
            if (toolTip.Title == null && !string.IsNullOrEmpty(toolTipEventArgs.Item.Name))
            {
                toolTip.Title = toolTipEventArgs.Item.Name;
            }
            else if (toolTip.Title == null && !string.IsNullOrEmpty(toolTipEventArgs.Item.Text))
            {
                toolTip.Title = toolTipEventArgs.Item.Text;
            }
        }

        /// <summary>
        /// Indicates if we should save on unload.
        /// </summary>
        public bool SaveOnUnload { get; set; }

        static void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            ((MaxRibbonControl)sender).OnUnloaded(e);
        }
        protected virtual void OnUnloaded(RoutedEventArgs e)
        {
            UidMap = null;

            this.ReverseBindingStorage.ReleaseBindings();
            // Removing a handler from a freshly built delegate works, because delegates are
            // compared by target and method.
            sCommandNotifier.MaxscriptExecuted -= new EventHandler<MaxRibbonItemEventArgs>(this.HandleMaxscriptExecuted);

            this.ContextMenuOpened -= HandleContextMenuOpened;

            foreach (MaxNotificationListener buttonEnabledListener in mNotificationListenerList)
            {
                buttonEnabledListener.NotificationRaised -= this.HandleNotificationRaised;
                // Listeners are disposed and the list is cleared, so the next load starts without
                // any leftover listeners.
                buttonEnabledListener.Dispose();
            }
            mNotificationListenerList.Clear();

            DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(
                    RibbonControl.ActiveTabProperty,
                    typeof(Autodesk.Windows.RibbonControl));
            if (dependencyPropertyDescriptor != null)
            {
                dependencyPropertyDescriptor.RemoveValueChanged(this, HandleActiveTabChanged);
            }

            Autodesk.Windows.ComponentManager.ToolTipOpened -= HandleToolTipOpened;

            DependencyPropertyDescriptor dpdRibbonOrientation = DependencyPropertyDescriptor.FromProperty(
                RibbonControl.RibbonOrientationProperty,
                typeof(Autodesk.Windows.RibbonControl));
            dpdRibbonOrientation.RemoveValueChanged(this, HandleRibbonOrientationChanged);
        }

        private void HandleEventAndUpdate(object sender, EventArgs e)
        {
            RaiseActionItemButtonRefreshEvent();
        }

        private void HandleActiveTabChanged(object sender, EventArgs e)
        {
            RaiseActionItemButtonRefreshEvent();

            foreach (RibbonTab tab in this.Tabs)
            {
                ((MaxRibbonTab)tab).UpdateVisibility();
            }

            // The active tab is saved as part of the layout, so switching tabs counts as a change.
            IsDirty = true; // ActiveTab is part of the configuration
        }

        private void HandleNotificationRaised(object sender, MaxNotificationEventArgs e)
        {
            // Refresh Host in case the panel is visible and should refresh
            InvalidateHost();
        }

        /// <summary>
        /// This suspends event handlers from changing the launch panels available.
        /// This is used while editing the configuration.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool AdjustingPanels { get; set; }

        private int SuspendUpdates
        {
            get
            {
                return mSuspendUpdates;
            }
            set
            {
                // Negative values are clamped to zero, so extra decrements cannot push the count
                // below zero.
                if (value < 0)
                {
                    mSuspendUpdates = 0;
                }
                else
                {
                    mSuspendUpdates = value;
                }
            }
        }

        protected virtual void HandleMaxscriptExecuted(object sender, MaxRibbonItemEventArgs e)
        {
            InvalidateHost();
        }

        internal void InvalidateHost()
        {
            if (HostUserControl != null && HostUserControl.IsVisible)
            {
                HostUserControl.InvalidateVisual();
            }
        }

        private void HandleContextMenuOpened(object sender, RibbonContextMenuEventArgs e)
        {
            if (e.Target == RibbonContextMenuTarget.Default)
            {
                if (ConfigurationMenu == null)
                {
                    // Looked up once and cached. FindResource throws when the key cannot be found.
                    ConfigurationMenu = (MenuItem)FindResource("RibbonConfigurationMenuItem");
                }

                MenuItem modificationMenu = ConfigurationMenu;
                if (modificationMenu != null && !e.ContextMenu.Items.Contains(modificationMenu))
                {
                    // A WPF element can have only one logical parent. The shared item is detached
                    // from its previous menu before it is added to this one.
                    ContextMenu resParent = modificationMenu.Parent as ContextMenu;
                    if (resParent != null)
                    {
                        resParent.Items.Remove(modificationMenu);
                    }
                    e.ContextMenu.Items.Add(modificationMenu);
                }
            }
        }

        private MenuItem ConfigurationMenu { get; set; }


        /// <summary>
        /// Values that represent subobjects.
        /// </summary>
        public enum SubobjectModeEnum
        {
            /// <summary>
            /// Undefined is set to -1, so it lies outside the 0-based range of real modes.
            /// </summary>
            Undefined = -1,
            /// <summary>
            /// The object.
            /// </summary>
            Object = 0,
            /// <summary>
            /// The vertex.
            /// </summary>
            Vertex = 1,
            /// <summary>
            /// The edge.
            /// </summary>
            Edge = 2,
            /// <summary>
            /// The border.
            /// </summary>
            Border = 3,
            /// <summary>
            /// The polygon.
            /// </summary>
            Polygon = 4,
            /// <summary>
            /// The element.
            /// </summary>
            Element = 5,
        }
        #endregion
    }
}
