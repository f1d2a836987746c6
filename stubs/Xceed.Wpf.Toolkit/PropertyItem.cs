// Plain compile stand-in for the Extended WPF Toolkit's property items: what the
// project's editors read and write, nothing more.
namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// One row of a property grid, handed to a type editor.
    /// </summary>
    public class PropertyItem
    {
    }

    /// <summary>
    /// A property grid row whose value the editor reads and writes back.
    /// </summary>
    public class CustomPropertyItem : PropertyItem
    {
        public object Value { get; set; }
    }
}
