using System;
using System.Windows;
using System.Windows.Controls;

namespace WPFCustomControls.Customization.ViewModel
{
    /// <summary>
    /// Picks a node's template from the resources of TemplateSource: the template keyed by the
    /// name of the node's ribbon type, or of its nearest base type that has one.
    /// </summary>
    public class RibbonTypeTemplateSelector : DataTemplateSelector
    {
        public FrameworkElement TemplateSource { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ViewModelNode node = item as ViewModelNode;
            if (node != null && node.SourceItem != null && TemplateSource != null)
            {
                for (Type type = node.SourceItem.GetType(); type != null; type = type.BaseType)
                {
                    DataTemplate template = TemplateSource.TryFindResource(type.Name) as DataTemplate;
                    if (template != null)
                    {
                        return template;
                    }
                }
            }
            return base.SelectTemplate(item, container);
        }
    }
}
