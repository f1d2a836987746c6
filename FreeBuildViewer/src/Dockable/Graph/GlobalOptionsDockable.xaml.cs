using System.Windows;

namespace FreeBuildViewer.Dockable.Graph
{
    /// <summary>
    /// Logique d'interaction pour GlobalContextDockable.xaml
    /// </summary>
    public partial class GlobalOptionsDockable
    {
        /// <summary>
        /// Loads the XAML with its single property grid.
        /// </summary>
        public GlobalOptionsDockable()
        {
            InitializeComponent();
            DataContext = new GlobalContextDockableViewModel { SelectedObject = ((MainWindow)Application.Current.MainWindow).Graph.GlobalContext };
        }
    }
}
