/*
 * Code-behind for the global options panel. After loading its markup, it uses the main window
 * graph's global context as the object the panel displays.
 */
using System.Windows;

namespace FreeBuildViewer.Dockable.Graph
{
    /// <summary>
    /// Interaction logic for GlobalOptionsDockable.xaml
    /// </summary>
    public partial class GlobalOptionsDockable
    {
        public GlobalOptionsDockable()
        {
            InitializeComponent();
            // The main window must already exist as a MainWindow with a Graph, or the cast or
            // member access fails. SetState changes properties on this same GlobalContext instance
            // without replacing it, so the panel keeps showing the live object.
            DataContext = new GlobalContextDockableViewModel { SelectedObject = ((MainWindow)Application.Current.MainWindow).Graph.GlobalContext };
        }
    }
}
