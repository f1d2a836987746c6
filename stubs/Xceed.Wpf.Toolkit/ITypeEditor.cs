// Plain compile stand-in for the Extended WPF Toolkit's editor interface.
using System.Windows;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
    /// <summary>
    /// A custom editor of a property grid row: returns the control that edits the item.
    /// </summary>
    public interface ITypeEditor
    {
        FrameworkElement ResolveEditor(PropertyItem propertyItem);
    }
}
