/*
 * Code-behind for the graph canvas, bound to the main window's graph view model. It turns mouse
 * and keyboard input into edits on that model. Dropping a worker from the node browser creates a
 * node, the middle button pans, the wheel zooms around the cursor, and a right-button release
 * cancels a pending connection. A left release on empty canvas clears the selection, and Delete
 * removes the selected elements. After any pan or zoom, every node widget found in the visual tree
 * refreshes its pin positions.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FreeBuildViewer.DataContext;
using FreeBuildViewer.Dockable.Graph;
using FreeBuildViewer.Helper;

namespace FreeBuildViewer.Widgets
{
    /// <summary>
    /// Description for GraphCanvasWidget.
    /// </summary>
    public partial class GraphCanvasWidget : UserControl
    {
        private const int m_GridSize = 10;

        public int GridSize { get { return m_GridSize; } }

        public GraphCanvasWidget()
        {
            InitializeComponent();
            // Casts the application's main window to MainWindow. The canvas shares that window's
            // Graph view model rather than owning one.
            DataContext = ( ( MainWindow )Application.Current.MainWindow ).Graph;
        }

        /// <summary>
        /// A worker dragged from the node browser becomes a node where it is dropped.
        /// </summary>
        private void layoutRoot_Drop( object sender, DragEventArgs e )
        {
            if ( !e.Data.GetDataPresent( "myWidgetId" ) )
                return;

            // The dropped Id goes to the int overload of CreateNode. The drop point is converted
            // from control coordinates to graph coordinates.
            NodeWidgetViewModel node = NodeFactory.CreateNode( ( int )e.Data.GetData( "myWidgetId" ), ViewModel );
            node.Position = ViewModel.GetGraphPositionFromMousePosition( e.GetPosition( this ) );
            ViewModel.AddNode( node );
        }

        private GraphCanvasViewModel ViewModel
        {
            get { return ( GraphCanvasViewModel )DataContext; }
        }

        private void layoutRoot_MouseMove( object sender, MouseEventArgs e )
        {
            GraphCanvasViewModel viewModel = ( GraphCanvasViewModel )DataContext;

            if ( viewModel.IsMakingConnection )
            {
                // While a connection is being dragged, its loose end follows the mouse in graph
                // coordinates.
                Point p = viewModel.GetGraphPositionFromMousePosition( e.GetPosition( this ) );
                viewModel.TempConnectionEndX = p.X;
                viewModel.TempConnectionEndY = p.Y;
            }

            if ( viewModel.IsMovingCanvas )
            {
                Point currentMousePosition = e.GetPosition( this );
                // The offset grows by the mouse movement since the last event, in control pixels.
                // The stored position is then updated so the next move adds only its own delta.
                Vector diff = currentMousePosition - m_PreviousMousePosition;
                viewModel.OriginOffset += diff;
                m_PreviousMousePosition = currentMousePosition;

                // Each node widget recomputes its pin positions after the origin moves.
                List<NodeWidget> nodeWidgets = WPFHelper.FindChildrenWidgets<NodeWidget>( this );
                foreach ( NodeWidget node in nodeWidgets )
                {
                    node.RefreshPinsPosition();
                }
            }
        }

        private void layoutRoot_PreviewMouseRightButtonUp( object sender, MouseButtonEventArgs e )
        {
            // This is a preview handler, so a right-button release anywhere in the canvas cancels
            // the pending connection before children see it.
            if ( ViewModel.IsMakingConnection )
            {
                ViewModel.IsMakingConnection = false;
            }
        }

        private void layoutRoot_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            GraphCanvasViewModel viewModel = ( GraphCanvasViewModel )DataContext;
            // A release that no child handled, such as a connection click, clears the whole
            // selection.
            viewModel.UnselectAll();
        }

        /// <summary>
        /// Stops panning when the mouse leaves, because the middle-button release would otherwise
        /// go unseen; the cursor goes back to the arrow with it.
        /// </summary>
        private void layoutRoot_MouseLeave( object sender, MouseEventArgs e )
        {
            ViewModel.IsMovingCanvas = false;
            Cursor = Cursors.Arrow;
        }

        private void UserControl_MouseWheel( object sender, MouseWheelEventArgs e )
        {
            GraphCanvasViewModel graph = ( GraphCanvasViewModel )layoutRoot.DataContext;

            Point mousePos = e.GetPosition( this );
            Point graphPos = graph.GetGraphPositionFromMousePosition( mousePos );
            // Zoom is multiplicative in 5% steps. From scale 1.0, a notch up gives 1.05 and a
            // notch down gives 0.95, while up then down gives 0.9975, not 1.
            double val = e.Delta > 0 ? 0.05 : -0.05;
            graph.Scale += graph.Scale * val;

            // The graph point under the cursor is mapped back after scaling, and the origin is
            // shifted by the screen difference, so that point stays under the cursor.
            Point graphAfterScalePos = graph.GetMousePositionFromGraphPosition( graphPos );
            Point diff = ( Point )( graphAfterScalePos - mousePos );
            graph.OriginOffset = ( Point )( graph.OriginOffset - diff );

            List<NodeWidget> nodeWidgets = WPFHelper.FindChildrenWidgets<NodeWidget>( this );
            foreach ( NodeWidget node in nodeWidgets )
            {
                node.RefreshPinsPosition();
            }
        }

        private void layoutRoot_KeyDown( object sender, KeyEventArgs e )
        {
            // This handler is only reached while keyboard focus is inside the canvas.
            if ( e.Key == Key.Delete )
            {
                ViewModel.DeleteSelectedElements();
            }
        }

        /// <summary>
        /// Last mouse position while panning. It is set on the middle press and updated on each
        /// move.
        /// </summary>
        private Point m_PreviousMousePosition;

        private void layoutRoot_PreviewMouseDown( object sender, MouseButtonEventArgs e )
        {
            if ( e.MiddleButton == MouseButtonState.Pressed )
            {
                m_PreviousMousePosition = e.GetPosition( this );
                ViewModel.IsMovingCanvas = true;
                Cursor = Cursors.ScrollAll;
                // Marked handled so children such as nodes do not also react to the middle press.
                e.Handled = true;
            }
        }

        private void layoutRoot_PreviewMouseUp( object sender, MouseButtonEventArgs e )
        {
            // Ends panning only while it is active, leaving other button releases untouched.
            if ( e.MiddleButton == MouseButtonState.Released && ViewModel.IsMovingCanvas )
            {
                ViewModel.IsMovingCanvas = false;
                Cursor = Cursors.Arrow;
                e.Handled = true;
            }
        }
    }
}
