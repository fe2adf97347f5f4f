/*
 * Holds a replaceable observable collection of PropertyRow items for binding.
 */
using System.Collections.ObjectModel;

namespace WPFCustomControls.Customization.ViewModel {

    internal class NodeProperties {
        public ObservableCollection<PropertyRow> Properties {
            get; set;
        }
    }

}
