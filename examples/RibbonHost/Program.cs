using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;
using ManagedServices;
using ManagedServices.Renderers;
using UiViewModels.Workspaces;
using WPFCustomControls;
using WPFCustomControls.Customization;
using WPFCustomControls.Customization.ViewModel;

namespace RibbonHost
{
    /// <summary>
    /// Does the host application's part: gives the library its folder, actions, workspaces and
    /// renderers, reads the ribbon it saved last (or the sample), shows it above the
    /// customization editor and a conditions view, refreshes it and saves it on closing.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // The ribbon's files (ExtraResources.xaml, ToolTips.xaml, Extensions/, the ribbons)
            // are beside the program.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Environment.SetEnvironmentVariable(PathSDK.RootFolderVariable, folder);

            MaxActionItemResolver.AddAction(new MaxActionItem("Copy", "Edit", "Copy", "Edit"));
            MaxActionItemResolver.AddAction(new MaxActionItem("SayHello", "Examples", "Say Hello"));

            WorkspaceLoaderItem modeling = new WorkspaceLoaderItem() { Name = "Modeling" };
            CuiUpdater.GetInstance().AddWorkspace(new WorkspaceLoaderItem() { Name = "Default" });
            CuiUpdater.GetInstance().AddWorkspace(modeling);
            CuiUpdater.GetInstance().LoadWorkspace(modeling);

            Renderer scanline = new Renderer("Scanline");
            RenderSDK.AddProductionRenderer(scanline);
            RenderSDK.AddProductionRenderer(new Renderer("Ray Tracer"));
            RenderSDK.ProductionRenderer = scanline;

            // What the host saved last time is what it shows now.
            string savedRibbon = Path.Combine(folder, "SavedRibbon.xaml");
            MaxRibbonControl ribbon = (MaxRibbonControl)XamlBuilder.ReadXamlFile(File.Exists(savedRibbon) ? savedRibbon : Path.Combine(folder, "SampleRibbon.xaml"));
            ComponentManager.Ribbon = ribbon;

            Grid editor = new Grid();
            for (int column = 0; column < 3; column++)
            {
                editor.ColumnDefinitions.Add(new ColumnDefinition());
            }
            AddToColumn(editor, 0, new RibbonTreeView() { DataContext = new RibbonViewModel(ribbon) });
            AddToColumn(editor, 1, new WidgetsSelector()
            {
                DataContext = new[]
                {
                    new Widget("Tab", typeof(MaxRibbonTab)),
                    new Widget("Panel", typeof(MaxModelingRibbonPanel)),
                    new Widget("Script button", typeof(MaxscriptRibbonButton)),
                    new Widget("Label", typeof(MaxRibbonLabel))
                }
            });
            AddToColumn(editor, 2, new ActionItemSelector());

            DockPanel content = new DockPanel();
            DockPanel.SetDock(ribbon, Dock.Top);
            content.Children.Add(ribbon);

            // Beside the editor: when the Print button is enabled, always, never or on conditions.
            RibbonItem print = ribbon.Tabs.SelectMany(tab => tab.Panels).SelectMany(panel => panel.Source.Items).FirstOrDefault(item => item.Id == "ExamplePrint");
            if (print != null)
            {
                string label = "Print enabled";
                ContextView conditionsView = new ContextView();
                GroupBox conditionsBox = new GroupBox() { Header = label, Content = conditionsView };
                DockPanel.SetDock(conditionsBox, Dock.Right);
                content.Children.Add(conditionsBox);
                // The ribbon's class handler for Loaded has put the saved bindings back by now, so
                // a saved condition is shown and edited rather than replaced by an empty one.
                ribbon.Loaded += delegate
                {
                    ReverseBinding saved = ribbon.ReverseBindingStorage.FetchBinding(print, RibbonItem.IsEnabledPropertyName);
                    conditionsView.ViewModel = saved == null
                        ? new ContextViewModel(label, print, RibbonItem.IsEnabledPropertyName, null, ribbon.ReverseBindingStorage)
                        : new ContextViewModel(label, saved, ribbon.ReverseBindingStorage);
                };
            }
            content.Children.Add(editor);

            Window window = new Window() { Title = "Ribbon Host", Width = 900, Height = 600, Content = content };
            ribbon.Loaded += delegate { ribbon.RaiseActionItemButtonRefreshEvent(); };
            window.Closing += delegate { ribbon.Save(savedRibbon); };
            new Application().Run(window);
        }

        private static void AddToColumn(Grid grid, int column, UIElement element)
        {
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }
    }
}
