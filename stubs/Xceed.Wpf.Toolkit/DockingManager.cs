// Plain compile stand-in for AvalonDock (part of the Extended WPF Toolkit): the
// docking manager is a tab control, and each anchorable added to its layout becomes a
// tab; floating and docking sides are not rebuilt.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock")]

namespace Xceed.Wpf.AvalonDock
{
    public class DockingManager : TabControl
    {
    }
}

namespace Xceed.Wpf.AvalonDock.Layout
{
    public enum AnchorableShowStrategy
    {
        Most,
        Left,
        Right,
        Top,
        Bottom,
    }

    public class LayoutAnchorable
    {
        public object Content { get; set; }
        public string Title { get; set; }
        public object ToolTip { get; set; }
        public double FloatingWidth { get; set; }
        public double FloatingHeight { get; set; }
        public double FloatingTop { get; set; }
        public double FloatingLeft { get; set; }

        public void AddToLayout(DockingManager _manager, AnchorableShowStrategy _strategy)
        {
            _manager.Items.Add(new TabItem { Header = Title, Content = Content, ToolTip = ToolTip });
            _manager.SelectedIndex = _manager.Items.Count - 1;
        }

        public void Float()
        {
        }
    }
}
