/*
 * Code-behind for a user control that exposes a renderer list and an active renderer as dependency
 * properties. Its root element's DataContext is set to the control so that its markup binds to
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using ManagedServices.Renderers;

namespace WPFCustomControls.RibbonCustomControls
{
    public partial class RendererDropDown : UserControl
    {
        public RendererDropDown()
        {
            InitializeComponent();
            // Only the root element gets this DataContext, so the control's own DataContext is
            // still inherited and outer bindings on it resolve as usual.
            this.RootElement.DataContext = this;
        }


        #region Properties
        public static readonly DependencyProperty ActiveRendererProperty
            = DependencyProperty.Register("ActiveRenderer",
                                         typeof(Renderer),
                                         typeof(RendererDropDown));


        public Renderer ActiveRenderer
        {
            get { return (Renderer)GetValue(ActiveRendererProperty); }
            set { SetValue(ActiveRendererProperty, value); }
        }

        /// <summary>
        /// The default collection in the metadata is one instance, shared by every RendererDropDown
        /// whose Renderers is never set.
        /// </summary>
        public static readonly DependencyProperty RenderersProperty
            = DependencyProperty.Register("Renderers", 
                                         typeof(ObservableCollection<Renderer>),
                                         typeof(RendererDropDown),
                                         new PropertyMetadata( new ObservableCollection<Renderer>() )
                                         );


        public ObservableCollection<Renderer> Renderers
        {
            get { return (ObservableCollection<Renderer>)GetValue(RenderersProperty); }
            set { SetValue(RenderersProperty, value); }
        }


        #endregion
    }
}
