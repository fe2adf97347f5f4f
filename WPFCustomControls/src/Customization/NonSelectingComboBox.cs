using System.Windows;
using System.Windows.Controls;

namespace WPFCustomControls.Customization {
  // http://stackoverflow.com/questions/215595/wpf-combobox-dropdown-events
  /// <summary>
  /// We derive a combo box with a simple purpose. When the selection changes, 
  /// we want to remain open just in case there are more items to consider.
  /// </summary>
  class NonSelectingComboBox : ComboBox {
    // no-op the selection event -- allow the mouse up handler to control the state.
    protected override void OnSelectionChanged(SelectionChangedEventArgs e) { }
    
  }
}
