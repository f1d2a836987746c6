/*
 * Holds one pin of a node for the view. Name, brush, connection state, coordinates and a display
 * string are dependency properties, so bindings can follow them. Id, parent node and direction are
 * set once in the constructor and have no setters. Setting ConnectorX or ConnectorY also rewrites
 * CurrentValue as "X Y" from both current coordinates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FreeBuildViewer.DataContext;

namespace FreeBuildViewer.Widgets
{
    public class PinWidgetViewModel : DependencyObject
    {
        #region Dependency Structure

        private static readonly DependencyProperty m_Name = DependencyProperty.Register("Name", typeof (string),
            typeof (PinWidgetViewModel));

        /// <summary>
        /// The property is registered under the name "PinColor", while its wrapper is called
        /// PinBrush and the field m_PinBrush.
        /// </summary>
        private static readonly DependencyProperty m_PinBrush = DependencyProperty.Register("PinColor",
            typeof (SolidColorBrush), typeof (PinWidgetViewModel));

        private static readonly DependencyProperty m_IsConnected = DependencyProperty.Register("IsConnected",
            typeof (bool), typeof (PinWidgetViewModel));

        private static readonly DependencyProperty m_CurrentValue = DependencyProperty.Register("CurrentValue",
            typeof (string), typeof (PinWidgetViewModel));

        private static readonly DependencyProperty m_ConnectorX = DependencyProperty.Register("ConnectorX",
            typeof (double), typeof (PinWidgetViewModel));

        private static readonly DependencyProperty m_ConnectorY = DependencyProperty.Register("ConnectorY",
            typeof (double), typeof (PinWidgetViewModel));

        #endregion

        #region Attributes

        public string Name
        {
            get { return (string) GetValue(m_Name); }
            set { SetValue(m_Name, value); }
        }

        public SolidColorBrush PinBrush
        {
            get { return (SolidColorBrush) GetValue(m_PinBrush); }
            set { SetValue(m_PinBrush, value); }
        }

        public bool IsConnected
        {
            get { return (bool) GetValue(m_IsConnected); }
            set { SetValue(m_IsConnected, value); }
        }

        public string CurrentValue
        {
            get { return (string) GetValue(m_CurrentValue); }
            set { SetValue(m_CurrentValue, value); }
        }

        public double ConnectorX
        {
            get { return (double) GetValue(m_ConnectorX); }
            set
            {
                SetValue(m_ConnectorX, value);
                // The getters run after SetValue, so the new X is paired with the current Y. For
                // example, setting X to 10 while Y is still 0 gives "10 0". String.Format uses the
                // current culture, so 1.5 may show as "1,5".
                CurrentValue = String.Format("{0} {1}", ConnectorX, ConnectorY);
            }
        }

        public double ConnectorY
        {
            get { return (double) GetValue(m_ConnectorY); }
            set
            {
                SetValue(m_ConnectorY, value);
                // This mirrors the ConnectorX setter, so the last set of either coordinate decides
                // CurrentValue.
                CurrentValue = String.Format("{0} {1}", ConnectorX, ConnectorY);
            }
        }

        private Guid m_Id;

        public Guid Id
        {
            get { return m_Id; }
        }

        private NodeWidgetViewModel m_Node;

        public NodeWidgetViewModel Node
        {
            get { return m_Node; }
        }

        private bool m_IsInput;

        #endregion

        public bool IsInput
        {
            get { return m_IsInput; }
        }

        public bool IsOutput
        {
            // IsOutput is the negation of IsInput, so each pin is exactly one of the two.
            get { return !m_IsInput; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PinWidgetViewModel(NodeWidgetViewModel _parentNode, string _name, Color _color, bool _isConnected, bool _isInput, Guid _id)
        {
            // No connector value is set here, so CurrentValue stays empty rather than "0 0" until
            // ConnectorX or ConnectorY is first assigned.
            m_Node = _parentNode;
            Name = _name;
            PinBrush = new SolidColorBrush(_color);
            IsConnected = _isConnected;
            CurrentValue = String.Empty;
            m_IsInput = _isInput;
            m_Id = _id;
        }
    }
}
