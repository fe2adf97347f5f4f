namespace WPFCustomControls.Customization.ViewModel
{
    /// <summary>
    /// Builds the editor's tree nodes for a ribbon and everything under it.
    /// </summary>
    public class RibbonViewModelNodeFactory : ViewModelNodeFactory
    {
        /// <summary>
        /// The view model whose SelectedNode the nodes' selection sets.
        /// </summary>
        public RibbonViewModel RibbonViewModel { get; set; }

        public ViewModelNode CreateNode(object sourceItem)
        {
            return new ViewModelNode(sourceItem, this, RibbonViewModel);
        }
    }
}
