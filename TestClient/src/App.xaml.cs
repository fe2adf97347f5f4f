/*
 * Entry point that builds the application, points it at the flipping window, and runs its message
 * loop.
 */
using System;
using System.Windows;

namespace TestClient
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent() {
			this.StartupUri = new System.Uri("FlippingControlWindow.xaml", System.UriKind.Relative);
		}
		
		[System.Diagnostics.DebuggerNonUserCode()]
		[System.STAThreadAttribute()]
		public static void Main() {
			TestClient.App app = new TestClient.App();
			// StartupUri must be set before Run so the window opens when the loop starts.
			app.InitializeComponent();
			app.Run();
		}
    }
}
