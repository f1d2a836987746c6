using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Shapes;
using System.Windows.Input;
using FreeBuildViewer.DataContext;
using FreeBuildViewer.Helper;
using FreeBuild.Log;

namespace FreeBuildViewer.Widgets
{
    /// <summary>
    /// Base class of the input and output pin widgets.
    /// </summary>
    public class PinWidget : UserControl
    {
        #region properties

        public int ConnectorSize
        {
            get { return (int)GetValue( m_ConnectorSize ); }
            set { SetValue( m_ConnectorSize, value ); }
        }

        // Extend connector by 1 pixel all around on mouse hover
        public int ConnectorSizeHover
        {
            // Two pixels wider, adding one pixel on each side.
            get { return ConnectorSize + 2; }
        }

        public Point ConnectorOffset { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Pin widget constructor.
        /// </summary>
        public PinWidget()
        {
            // Wait for the control to be loaded to refresh the position
            this.Loaded += PinWidget_Loaded;
        }

        #endregion

        #region protected widget

        /// <summary>
        /// The widget representing the pin connector.
        /// </summary>
        protected Ellipse                   m_ConnectorWidget;

        #endregion

        #region private methods

        /// <summary>
        /// Triggered when the widget is loaded.
        /// </summary>
        /// <param name="sender">Object that triggers the event.</param>
        /// <param name="e">Event parameters.</param>
        private void PinWidget_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshPinPosition();
        }

        /// <summary>
        /// Triggered when there is a mouse up event on the connector.
        /// </summary>
        /// <param name="sender">Target.</param>
        /// <param name="e">Parameters.</param>
        protected void Connector_PreviewMouseUp( object sender, MouseButtonEventArgs e )
        {
            FreeBuildViewer.DataContext.PinWidgetViewModel pinModel = ( FreeBuildViewer.DataContext.PinWidgetViewModel )DataContext;
            GraphCanvasViewModel    graphModel  = pinModel.Node.Graph;
            
            if ( graphModel.IsMakingConnection )
            {
                // An invalid target returns early and leaves IsMakingConnection set, so the user
                // can still release on another pin.
                if ( IsValidConnection( graphModel, pinModel ) == false )
                {
                    return;
                }

                // Save the created connection. The stored start pin may be either an input or an
                // output; the connection always starts at the output, whose node the runner makes
                // the parent.
                ConnectionViewModel connectionViewModel = graphModel.TempConnectionStart.IsOutput
                    ? new ConnectionViewModel(graphModel, graphModel.TempConnectionStart, pinModel)
                    : new ConnectionViewModel(graphModel, pinModel, graphModel.TempConnectionStart);
                graphModel.AddConnection(connectionViewModel);

                // Reset the connection state values
                graphModel.IsMakingConnection = false;
            }
            else if ( e.LeftButton == MouseButtonState.Released )
            {
                // Store the connection start value
                graphModel.TempConnectionStart      = pinModel;

                // Set the end value for the first time
                graphModel.TempConnectionEndX       = pinModel.ConnectorX;
                // The temporary end starts on the start pin itself so the preview line has no
                // length at first.
                graphModel.TempConnectionEndY       = pinModel.ConnectorY;

                // Update the connection state variable
                graphModel.IsMakingConnection       = true;
            }
        }

        /// <summary>
        /// Calculate the absolute screen position of the pin.
        /// </summary>
        public virtual void RefreshPinPosition()
        {
            NodeWidget          nodeWidget                  = WPFHelper.FindAncestor<NodeWidget>( this );
            // Integer division: a size of 10 gives 5; an odd size such as 11 also gives 5, just
            // off centre.
            int                 halfSize                    = ConnectorSize / 2;
            Point               middleOfTheConnector        = new Point( halfSize, halfSize );

            // Requires the pin to sit inside a NodeWidget within the same visual tree, or
            // TransformToAncestor throws.
            ConnectorOffset                                 = m_ConnectorWidget.TransformToAncestor( nodeWidget ).Transform( middleOfTheConnector );
            NodeWidgetViewModel nodeViewModel               = ( NodeWidgetViewModel )nodeWidget.DataContext;
            FreeBuildViewer.DataContext.PinWidgetViewModel pinViewModel = ( FreeBuildViewer.DataContext.PinWidgetViewModel )DataContext;
            // The offset is relative to the node, so adding the node position gives canvas
            // coordinates.
            Point               connectorInCanvasPosition   = Point.Add( nodeViewModel.Position, ( Vector )ConnectorOffset );

            // Truncated to whole pixels although the properties are double.
            pinViewModel.ConnectorX                         = ( int )connectorInCanvasPosition.X;
            pinViewModel.ConnectorY                         = ( int )connectorInCanvasPosition.Y;
        }

        /// <summary>
        /// Check if a link between two nodes is valid.
        /// </summary>
        /// <param name="_graphModel">Graph container.</param>
        /// <param name="_pinModel">Pin view model.</param>
        private bool IsValidConnection( GraphCanvasViewModel _graphModel, FreeBuildViewer.DataContext.PinWidgetViewModel _pinModel )
        {
            // Check if it's input to output or output to input
            if ( _graphModel.TempConnectionStart.IsInput == _pinModel.IsInput )
            {
                Logger.Error( "An input pin must be connected to an output pin." );
                return false;
            }

            // Check self link
            if ( _graphModel.TempConnectionStart.Node == _pinModel.Node )
            {
                Logger.Error( "Cannot connect the input and output of the same node." );
                return false;
            }

            // Check that the connection doesn't already exist
            if (_graphModel.DoesConnectionExist(_graphModel.TempConnectionStart.Id, _pinModel.Id))
            {
                Logger.Error( "A connection between those two pins already exists." );
                return false;
            }

            Type inputContextType = null;
            Type outputContextType = null;

            // The start pin may be either side, so the worker types are chosen according to which
            // end is the input.
            if ( _graphModel.TempConnectionStart.IsInput )
            {
                inputContextType = _graphModel.TempConnectionStart.Node.Worker.GetInputContextType();
                outputContextType = _pinModel.Node.Worker.GetOutputContextType();
            }
            else
            {
                inputContextType = _pinModel.Node.Worker.GetInputContextType();
                outputContextType = _graphModel.TempConnectionStart.Node.Worker.GetOutputContextType();
            }

            // Check the I/O validity
            if ( inputContextType != outputContextType )
            {
                Logger.Error( "The input type and output type of a connection must be the same." );
                return false;
            }

            return true;
        }

        #endregion

        #region private fields

        private static readonly DependencyProperty m_ConnectorSize = DependencyProperty.Register( "ConnectorSize", typeof( int ), typeof( PinWidget ) );

        #endregion
    }

}
