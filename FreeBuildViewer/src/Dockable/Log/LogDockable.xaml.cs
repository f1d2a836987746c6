using System.Windows;
using System.Windows.Controls;

namespace FreeBuildViewer.Dockable.Log
{
    /// <summary>
    /// Shows the log of the main window, kept since the program started.
    /// </summary>
    public partial class LogDockable : UserControl
    {
        public LogDockable()
        {
            InitializeComponent();
            DataContext = ((MainWindow)Application.Current.MainWindow).Log;
        }
    }
}
