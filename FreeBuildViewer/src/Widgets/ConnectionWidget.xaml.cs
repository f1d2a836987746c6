/*
 * Selects a connection when its line is clicked with the left button.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using FreeBuildViewer.DataContext;

namespace FreeBuildViewer.Widgets
{
    /// <summary>
    /// Description for ConnectionWidget.
    /// </summary>
    public partial class ConnectionWidget : UserControl
    {
        public ConnectionWidget()
        {
            InitializeComponent();
        }

        private void connectionLine_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            ConnectionViewModel context = ( ConnectionViewModel )DataContext;

            // Without Ctrl the click replaces the selection; with Ctrl it adds to it.
            if ( ( Keyboard.Modifiers & ModifierKeys.Control ) != ModifierKeys.Control )
            {
                context.Graph.UnselectAll();
            }

            context.IsSelected = true; 
            // Marked handled so the canvas's left-button-up handler, which unselects everything,
            // does not clear the selection again.
            e.Handled = true;
        }
    }
}
