/*
 * Picks the data template for items on the graph canvas: nodes get NodeTemplate and connections
 * get ConnectionTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using FreeBuildViewer.DataContext;

namespace FreeBuildViewer.TemplateSelector
{
    public class GraphCanvasTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NodeTemplate { get; set; }
        public DataTemplate ConnectionTemplate { get; set; }

        public override DataTemplate SelectTemplate( object item, DependencyObject container )
        {
            // The comparison is by exact type, so a subclass of either view model gets null.
            if ( item.GetType() == typeof ( NodeWidgetViewModel ) )
                return NodeTemplate;

            if ( item.GetType() == typeof ( ConnectionViewModel ) )
                return ConnectionTemplate;

            return null;
        }
    }
}
