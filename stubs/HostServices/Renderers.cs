// Stand-in for the host application's renderers: the list of production renderers, which the host
// fills, and the one in use.
using System;
using System.Collections.Generic;

namespace ManagedServices.Renderers
{
    public class Renderer
    {
        public Renderer(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class RenderSDK
    {
        private static readonly List<Renderer> sProductionRenderers = new List<Renderer>();
        private static Renderer sProductionRenderer;

        public static event EventHandler<EventArgs> ProductionRendererChanged;

        /// <summary>
        /// The host's side: adds a production renderer to the list.
        /// </summary>
        public static void AddProductionRenderer(Renderer renderer)
        {
            sProductionRenderers.Add(renderer);
        }

        public static IEnumerable<Renderer> GetProductionRenderers()
        {
            return sProductionRenderers;
        }

        public static Renderer ProductionRenderer
        {
            get
            {
                return sProductionRenderer;
            }
            set
            {
                if (value == sProductionRenderer)
                {
                    return;
                }
                sProductionRenderer = value;
                EventHandler<EventArgs> handler = ProductionRendererChanged;
                if (handler != null)
                {
                    handler(null, EventArgs.Empty);
                }
            }
        }
    }
}
