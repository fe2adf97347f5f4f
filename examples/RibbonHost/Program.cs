using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ManagedServices;
using WPFCustomControls;
using WPFCustomControls.Customization;
using WPFCustomControls.Customization.ViewModel;

namespace RibbonHost
{
    /// <summary>
    /// Does the host application's part: gives the library its folder and actions, reads a
    /// ribbon, shows it above the customization editor, refreshes it and saves it on closing.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // The ribbon's files (ExtraResources.xaml, the sample ribbon) are beside the program.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Environment.SetEnvironmentVariable(PathSDK.RootFolderVariable, folder);

            MaxActionItemResolver.AddAction(new MaxActionItem("Copy", "Edit", "Copy", "Edit"));
            MaxActionItemResolver.AddAction(new MaxActionItem("SayHello", "Examples", "Say Hello"));

            MaxRibbonControl ribbon = (MaxRibbonControl)XamlBuilder.ReadXamlFile(Path.Combine(folder, "SampleRibbon.xaml"));
            Autodesk.Windows.ComponentManager.Ribbon = ribbon;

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
            content.Children.Add(editor);

            Window window = new Window() { Title = "Ribbon Host", Width = 900, Height = 600, Content = content };
            ribbon.Loaded += delegate { ribbon.RaiseActionItemButtonRefreshEvent(); };
            window.Closing += delegate { ribbon.Save(Path.Combine(folder, "SavedRibbon.xaml")); };
            new Application().Run(window);
        }

        private static void AddToColumn(Grid grid, int column, UIElement element)
        {
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }
    }
}
