/*
 * Holds the per-pin state that a pin control binds to: name, color brush, connected flag and the
 * connector's position on the graph canvas. Most values are dependency properties, so changes
 * reach bindings. The owning node, the input/output side and the id are plain fields fixed by the
 * constructor. The pin control writes ConnectorX and then ConnectorY after measuring its
 * connector. Each write rebuilds CurrentValue as the text of both coordinates.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace FreeBuildViewer.DataContext
{

    /// <summary>
    /// Class that contains all data that are required in pin widgets.
    /// </summary>
    public class PinWidgetViewModel : DependencyObject
    {
        #region properties

        public string Name
        {
            get { return ( string )GetValue( m_Name ); }
            set { SetValue( m_Name, value ); }
        }

        public SolidColorBrush PinBrush
        {
            get { return ( SolidColorBrush )GetValue( m_PinBrush ); }
            set { SetValue( m_PinBrush, value ); }
        }

        public bool IsConnected
        {
            get { return ( bool )GetValue( m_IsConnected ); }
            set { SetValue( m_IsConnected, value ); }
        }

        /// <summary>
        /// Connector position as "X Y" text. It stays empty from construction until either
        /// coordinate is first set.
        /// </summary>
        public string CurrentValue
        {
            get { return ( string )GetValue( m_CurrentValue ); }
            set { SetValue( m_CurrentValue, value ); }
        }

        public double ConnectorX
        {
            get { return ( double )GetValue( m_ConnectorX ); }

            set
            {
                SetValue( m_ConnectorX, value );
                // Rebuilds the text from both coordinates, so a lone X write pairs it with the old
                // Y. For example, X set to 120 while Y is still 40 gives "120 40".
                CurrentValue = String.Format( "{0} {1}", ConnectorX, ConnectorY );
            }
        }

        public double ConnectorY
        {
            get { return ( double )GetValue( m_ConnectorY ); }

            set
            {
                SetValue( m_ConnectorY, value );
                // The same rebuild as for X, so whichever coordinate is written last leaves
                // CurrentValue matching both.
                CurrentValue = String.Format( "{0} {1}", ConnectorX, ConnectorY );
            }
        }

        public Guid Id
        {
            get { return m_Id; }
        }

        public NodeWidgetViewModel Node
        {
            get { return m_Node; }
        }

        /// <summary>
        /// True if the pin is an input pin, false if it's an output pin.
        /// </summary>
        public bool IsInput
        {
            get { return m_IsInput; }
        }

        /// <summary>
        /// True if the pin is an output pin, false if it's an input pin.
        /// </summary>
        public bool IsOutput
        {
            // The negation of the input flag, so every pin is on exactly one side. Connection
            // checks compare IsInput of both ends.
            get { return !m_IsInput; }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Node, side and id have no setters and keep these values. The brush is built once from
        /// the color.
        /// </summary>
        public PinWidgetViewModel( NodeWidgetViewModel _parentNode, string _name, Color _color, bool _isConnected, bool _isInput, Guid _id )
        {
            m_Node          = _parentNode;
            Name            = _name;
            PinBrush        = new SolidColorBrush( _color );
            IsConnected     = _isConnected;
            CurrentValue    = string.Empty;
            m_IsInput       = _isInput;
            m_Id            = _id;
        }

        #endregion

        #region public static registration

        /// <summary>
        /// Keys behind the CLR properties above. Static initializers run before any instance, so
        /// the constructor can already set values through them.
        /// </summary>
        private static readonly DependencyProperty m_Name           = DependencyProperty.Register( "Name",            typeof( string ),           typeof( PinWidgetViewModel ) );
        private static readonly DependencyProperty m_PinBrush       = DependencyProperty.Register( "PinColor",        typeof( SolidColorBrush ),  typeof( PinWidgetViewModel ) );
        private static readonly DependencyProperty m_IsConnected    = DependencyProperty.Register( "IsConnected",     typeof( bool ),             typeof( PinWidgetViewModel ) );
        private static readonly DependencyProperty m_CurrentValue   = DependencyProperty.Register( "CurrentValue",    typeof( string ),           typeof( PinWidgetViewModel ) );
        private static readonly DependencyProperty m_ConnectorX     = DependencyProperty.Register( "ConnectorX",      typeof( double ),           typeof( PinWidgetViewModel ) );
        private static readonly DependencyProperty m_ConnectorY     = DependencyProperty.Register( "ConnectorY",      typeof( double ),           typeof( PinWidgetViewModel ) );

        #endregion

        #region private fields

        private NodeWidgetViewModel     m_Node;

        private bool                    m_IsInput;

        private Guid                    m_Id;

        #endregion
    }

}
