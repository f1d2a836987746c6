/*
 * Chooses the editor template for a NodeParameter from its declared ParamType, not from the type
 * of its Value: strings, then numbers, then enums. The three template properties are meant to be
 * set from outside, and this selector returns whatever they hold.
 */
using FreeBuildViewer.DataContext;
using System.Windows;
using System.Windows.Controls;

namespace FreeBuildViewer.TemplateSelector
{
    public class NodeParameterTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StringTemplate { get; set; }
        public DataTemplate DoubleTemplate { get; set; }

        public DataTemplate EnumTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // item must be a NodeParameter with a non-null ParamType; the cast and the property
            // reads below depend on it.
            NodeParameter param = (NodeParameter) item;

            if (param.ParamType == typeof(string))
            {
                return StringTemplate;
            }

            // as double is already defined within xceed as numeric up down,
            // we define that number is a valid double only
            if (param.ParamType == typeof(int) || param.ParamType == typeof(float) || param.ParamType == typeof(double))
            {
                return DoubleTemplate;
            }

            // IsEnum matches any enum type, so every enum shares the one EnumTemplate.
            if (param.ParamType.IsEnum)
            {
                return EnumTemplate;
            }

            // Any other type, such as bool, gets null from this selector.
            return null;
        }
    }
}
