/*
 * Window code-behind that only loads its XAML-defined content in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using WPFCustomControls.Presentations;
using System.Windows.Threading;

namespace TestClient
{
    public partial class FlippingControlWindow : Window
    {
        public FlippingControlWindow()
        {
            this.InitializeComponent();
        }
    }
}
