using FreeBuildViewer.DataContext;
using FreeBuildViewer.Helper;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FreeBuildViewer.Widgets
{

    /// <summary>
    /// Interaction logic for NodeWidget.xaml
    /// </summary>
    public partial class NodeWidget : UserControl
    {
        #region properties

        /// <summary>
        /// Get the diameter of a pin in pixel.
        /// </summary>
        public int PinSize
        {
            get { return m_PinSize; }
        }

        private GraphCanvasWidget GraphWidget
        {
            get
            {
                // Cached after the first successful lookup, so a node moved to another canvas
                // would keep the old one.
                if (m_GraphWidget == null)
                {
                    m_GraphWidget = WPFHelper.FindAncestor<GraphCanvasWidget>(this);
                }
                return m_GraphWidget;
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public NodeWidget()
        {
            InitializeComponent();
            // The ancestor lookup can return null here because the control has no visual parent
            // yet; the GraphWidget property retries it lazily.
            m_GraphWidget = WPFHelper.FindAncestor<GraphCanvasWidget>(this);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Refresh every pin absolute position.
        /// </summary>
        public void RefreshPinsPosition()
        {
            // Refresh input pins
            System.Collections.Generic.List<PinInputWidget> inputWidgets = WPFHelper.FindChildrenWidgets<PinInputWidget>(this);
            foreach (PinInputWidget widget in inputWidgets)
            {
                widget.RefreshPinPosition();
            }

            // Refresh output pins
            System.Collections.Generic.List<PinOutputWidget> outputWidgets = WPFHelper.FindChildrenWidgets<PinOutputWidget>(this);
            foreach (PinOutputWidget widget in outputWidgets)
            {
                widget.RefreshPinPosition();
            }
        }

        #endregion

        #region protected fields

        /// <summary>
        /// This diameter in pixel indicates the size of the pin.
        /// </summary>
        private const int m_PinSize = 10;

        /// <summary>
        /// True when the node is being moved, false otherwise.
        /// </summary>
        protected bool m_IsDragging;

        /// <summary>
        /// Contains the position of the mouse when a drag operation starts.
        /// </summary>
        private Point m_StartDragPosition;

        /// <summary>
        /// Cached widget for the GraphWidget.
        /// </summary>
        private GraphCanvasWidget m_GraphWidget;

        #endregion

        #region private methods

        /// <summary>
        /// Triggered when the widget receives the left mouse down event.
        /// </summary>
        /// <param name="sender">Mouse event orign object.</param>
        /// <param name="e">Mouse event.</param>
        private void Control_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging starts on any mouse button, since the handler is wired to MouseDown rather
            // than only the left button.
            m_IsDragging = true;

            UserControl element = sender as UserControl;
            // Stored relative to this node, which moves as it is dragged, so later deltas are
            // measured against the node's new origin.
            m_StartDragPosition = e.GetPosition(this);
            element.CaptureMouse();

            // Handle the current view model selection
            NodeWidgetViewModel viewModel = (NodeWidgetViewModel)DataContext;
            // Without Ctrl the click replaces the selection; with Ctrl it adds this node to it.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
            {
                viewModel.Graph.UnselectAll();
            }
            viewModel.IsSelected = true;

            e.Handled = true;
            // Focus goes back to the canvas so its keyboard handling keeps working after a node is
            // clicked.
            GraphWidget.Focus();
        }

        /// <summary>
        /// Triggered when the widget receives the left mouse up event.
        /// </summary>
        /// <param name="sender">Mouse event orign object.</param>
        /// <param name="e">Mouse event.</param>
        private void Control_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_IsDragging = false;

            UserControl element = sender as UserControl;
            element.ReleaseMouseCapture();

            e.Handled = true;
            GraphWidget.Focus();
        }

        /// <summary>
        /// Triggered when the mouse move is over the widget.
        /// </summary>
        /// <param name="sender">Mouse event orign object.</param>
        /// <param name="e">Mouse event.</param>
        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_IsDragging == true)
            {
                NodeWidgetViewModel viewModel = (NodeWidgetViewModel)DataContext;
                Point newMousePosition = e.GetPosition(this);
                Vector dragDelta = newMousePosition - m_StartDragPosition;
                Point temp = new Point(viewModel.Position.X + dragDelta.X, viewModel.Position.Y + dragDelta.Y);
                // Snapping truncates toward zero: with a grid of 10, X 37 gives remainder 7 and
                // snaps to 30, while X -37 gives remainder -7 and snaps to -30.
                Point remains = new Point(temp.X % GraphWidget.GridSize, temp.Y % GraphWidget.GridSize);
                Point newPositionToApply = (Point)(temp - remains);
                viewModel.Position = newPositionToApply;

                // Pin positions are stored in canvas space, so they must be recomputed after every
                // move or connections would trail behind the node.
                RefreshPinsPosition();
            }
        }

        /// <summary>
        /// Triggerd when the widget has captured the mouse.
        /// </summary>
        /// <param name="sender">Target.</param>
        /// <param name="e">Parameters.</param>
        private void UserControl_GotMouseCapture(object sender, MouseEventArgs e)
        {
            // A capture this control gets outside a drag is released at once; a drag keeps the one
            // taken on mouse down, so the button release is seen off the node too.
            if (!m_IsDragging)
                this.ReleaseMouseCapture();
        }

        #endregion

    }

}
