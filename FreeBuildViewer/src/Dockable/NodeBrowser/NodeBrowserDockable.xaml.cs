/*
 * Lists the registered workers and lets the user drag one onto the graph canvas.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FreeBuildViewer.Dockable.NodeBrowser
{
    /// <summary>
    /// Description for NodeBrowserDockable.
    /// </summary>
    public partial class NodeBrowserDockable : UserControl
    {
        public NodeBrowserDockable()
        {
            InitializeComponent();
            DataContext = new NodeBrowserDockableViewModel();
        }

        private void Item_MouseMove( object sender, MouseEventArgs e )
        {
            if ( e.LeftButton == MouseButtonState.Pressed )
            {
                ListViewItem draggedItem = ( ListViewItem )sender;
                NodeDescription type = ( NodeDescription )draggedItem.Content;
                // The drag carries the worker's int Id under the "myWidgetId" format, which the
                // graph canvas reads on drop to create the node. DoDragDrop blocks until the drop
                // ends.
                DataObject dragData = new DataObject( "myWidgetId", type.Id );
                DragDrop.DoDragDrop( draggedItem, dragData, DragDropEffects.Move );
            }
        }
    }
}
