/*
 * A ribbon item exposing the production renderers and the active one for binding. Renderers is
 * filled once, in the constructor. ProductionRenderer is kept in step with RenderSDK both ways:
 * the setter writes to the SDK, and the SDK's change event writes back through the setter. The
 * change subscription is dropped when the ribbon unloads and restored when it loads.
 */
using System;
using Autodesk.Windows;
using System.Collections.ObjectModel;
using System.Windows;
using ManagedServices.Renderers;

namespace WPFCustomControls.RibbonCustomControls
{
    public class MaxRibbonRendererDropDown : RibbonItem
    {
        public MaxRibbonRendererDropDown()
            : base()
        {
            var prodRenderers = RenderSDK.GetProductionRenderers();
            this.Renderers = new ObservableCollection<Renderer>();

            // The field is set directly, so construction neither writes to the SDK nor raises a
            // change notification.
            this.mProductionRenderer = RenderSDK.ProductionRenderer;

            foreach (Renderer renderer in prodRenderers)
            {
                this.Renderers.Add(renderer);
            }

            this.AddHandlers();

            ComponentManager.Ribbon.Unloaded += new RoutedEventHandler(this.HandleRibbonUnloaded);
            ComponentManager.Ribbon.Loaded += new RoutedEventHandler(this.HandleRibbonLoaded);
        }


        #region Events

        #region Hook unhook events

        private void AddHandlers()
        {
            // Removing before adding keeps the handler attached once, even when the ribbon's
            // Loaded follows the constructor's own call.
            RenderSDK.ProductionRendererChanged -= new EventHandler<EventArgs>(this.HandleProductionRendererChanged);
            RenderSDK.ProductionRendererChanged += new EventHandler<EventArgs>(this.HandleProductionRendererChanged);
        }

        private void RemoveHandlers()
        {
            RenderSDK.ProductionRendererChanged -= new EventHandler<EventArgs>(this.HandleProductionRendererChanged);
        }

        #endregion

        #region Ribbon
        private void HandleRibbonUnloaded(object sender, RoutedEventArgs e)
        {
            this.RemoveHandlers();
        }

        private void HandleRibbonLoaded(object sender, RoutedEventArgs e)
        {
            AddHandlers();
        }
        #endregion

        #region Renderer
        private void HandleProductionRendererChanged(object sender, EventArgs e)
        {
            // If the setter's write makes the SDK raise its change event again, this handler reads
            // the same renderer and the equality check stops the loop.
            this.ProductionRenderer = RenderSDK.ProductionRenderer;
        }
        #endregion

        #endregion

        #region Properties

        public Renderer ProductionRenderer
        {
            get
            {
                return this.mProductionRenderer;
            }
            set
            {
                // A value equal to the current one is neither written to the SDK nor announced.
                if (value == this.mProductionRenderer)
                {
                    return;
                }

                this.mProductionRenderer = value;
                RenderSDK.ProductionRenderer = this.mProductionRenderer;

                this.NotifyPropertyChanged(MaxRibbonRendererDropDown.ProductionRendererPropertyName);
            }
        }
        private Renderer mProductionRenderer;

        public ObservableCollection<Renderer> Renderers { get; private set; }

        #region Binding Properties
        /// <summary>
        /// Property name for ProductionRenderer; used by data-binding.
        /// </summary>
        public static readonly string ProductionRendererPropertyName = "ProductionRenderer";
        #endregion

        #endregion

    }
}
