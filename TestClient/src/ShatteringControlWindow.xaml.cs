/*
 * Window code-behind that loads its XAML content and declares a handler for a shatter control's
 * finished notification.
 */
using System.Windows;
using System.Windows.Controls;
using WPFCustomControls.Presentations;
using System.Windows.Threading;

namespace TestClient
{
    /// <summary>
    /// Interaction logic for ShatteringControlWindow.xaml
    /// </summary>
    public partial class ShatteringControlWindow : Window
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public ShatteringControlWindow()
        {
            // Loads the markup-defined content; named elements from the XAML are not available
            // until this call returns.
            InitializeComponent();
        }

        #endregion

        #region Event handlers

        private void shatterControl_Finished(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
