/*
 * Contract for turning a source item into a view model node.
 */
namespace WPFCustomControls.Customization.ViewModel
{
   public interface ViewModelNodeFactory 
   {
      ViewModelNode CreateNode(object sourceItem);
   }
}
