/*
 * Lets the user drag a widget out of a list. Each list item, once loaded, gets a left-button
 * handler that starts a drag carrying the item's data context as a Widget, with a half-opacity
 * drag adorner shown during the drag.
 */
using System.Windows;
using System.Windows.Controls;
using CSharpUtilities;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// Interaction logic for WidgetsSelector.xaml
    /// </summary>
    public partial class WidgetsSelector : UserControl
    {
        public WidgetsSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passing true for handledEventsToo makes the handler run even when the ListBoxItem marks
        /// the mouse-down as handled while selecting.
        /// </summary>
        private void HandleListBoxItemLoaded(object sender, System.EventArgs e)
        {
            ((ListBoxItem)sender).AddHandler(UserControl.MouseLeftButtonDownEvent, new RoutedEventHandler(HandleMouseDownOnListBoxItem), true);
        }

        private void HandleListBoxItemUnloaded(object sender, System.EventArgs e)
        {
            ((ListBoxItem)sender).RemoveHandler(UserControl.MouseLeftButtonDownEvent, new RoutedEventHandler(HandleMouseDownOnListBoxItem));
        }

        private void HandleMouseDownOnListBoxItem(object sender, RoutedEventArgs args)
        {
            WpfUtilities.ForceUiUpdate();

            ListBoxItem listItem = (ListBoxItem)sender;
            // The using block disposes the adorner once the drag call returns.
            using (DragAdorner.AttachDragAdorner(listItem, 0.5, false))
            {
                DragEndNotifier.DoDragDrop(this, typeof(Widget), listItem.DataContext);
            }
        }
    }
}
