using System;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// A kind of ribbon element offered for dragging onto the ribbon tree.
    /// </summary>
    public class Widget
    {
        public Widget(string text, Type widgetType)
        {
            Text = text;
            WidgetType = widgetType;
        }

        /// <summary>
        /// What the widget list shows.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// The type the dropped element is made of; it needs a public parameterless constructor.
        /// </summary>
        public Type WidgetType { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
