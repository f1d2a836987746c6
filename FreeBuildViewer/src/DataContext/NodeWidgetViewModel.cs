using FreeBuild.Worker;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace FreeBuildViewer.DataContext
{

    /// <summary>
    /// Class that contains all data that are required in node widgets.
    /// </summary>
    public class NodeWidgetViewModel : SelectableViewModel
    {
        #region properties

        public string Name
        {
            get { return (string)GetValue(m_Name); }
            set { SetValue(m_Name, value); }
        }

        public string Icon
        {
            get { return (string)GetValue(m_Icon); }
            set { SetValue(m_Icon, value); }
        }

        /// <summary>
        /// Assigned once in the constructor and never changed afterwards.
        /// </summary>
        public Guid Id
        {
            get { return m_Id; }
        }

        /// <summary>
        /// Contains the type of the worker that owns this node.
        /// </summary>
        public Guid TypeId
        {
            get { return m_TypeId; }
        }

        /// <summary>
        /// Link to the corresponding worker object.
        /// </summary>
        public IWorker Worker { get; set; }

        /// <summary>
        /// Input pins.
        /// </summary>
        public ObservableCollection<PinWidgetViewModel> PinsInput
        {
            get { return (ObservableCollection<PinWidgetViewModel>)GetValue(m_PinsInput); }
            set { SetValue(m_PinsInput, value); }
        }

        /// <summary>
        /// Output pins.
        /// </summary>
        public ObservableCollection<PinWidgetViewModel> PinsOutput
        {
            get { return (ObservableCollection<PinWidgetViewModel>)GetValue(m_PinsOutput); }
            set { SetValue(m_PinsOutput, value); }
        }

        /// <summary>
        /// A brush representing the node header color.
        /// </summary>
        public SolidColorBrush HeaderBrush
        {
            get { return (SolidColorBrush)GetValue(m_HeaderBrush); }
            set { SetValue(m_HeaderBrush, value); }
        }

        /// <summary>
        /// Setting the position marks the graph as changed, including during every drag step.
        /// </summary>
        public Point Position
        {
            get { return (Point)GetValue(m_Position); }

            set
            {
                SetValue(m_Position, value);
                // Checked first so HasChanged is only written while it is still false.
                if (Graph.HasChanged == false)
                {
                    Graph.HasChanged = true;
                }
            }
        }

        public bool EnableDebugAnimation
        {
            get { return (bool)GetValue(m_EnableDebugAnimation); }
            set { SetValue(m_EnableDebugAnimation, value); }
        }

        #endregion

        #region public static registration

        private static readonly DependencyProperty m_Name = DependencyProperty.Register("Name", typeof(string), typeof(NodeWidgetViewModel));
        private static readonly DependencyProperty m_Icon = DependencyProperty.Register("Icon", typeof(string), typeof(NodeWidgetViewModel));
        private static readonly DependencyProperty m_PinsInput = DependencyProperty.Register("PinsInput", typeof(ObservableCollection<PinWidgetViewModel>), typeof(NodeWidgetViewModel));
        private static readonly DependencyProperty m_PinsOutput = DependencyProperty.Register("PinsOutput", typeof(ObservableCollection<PinWidgetViewModel>), typeof(NodeWidgetViewModel));
        private static readonly DependencyProperty m_HeaderBrush = DependencyProperty.Register("HeaderBrush", typeof(SolidColorBrush), typeof(NodeWidgetViewModel));
        private static readonly DependencyProperty m_Position = DependencyProperty.Register("Position", typeof(Point), typeof(NodeWidgetViewModel));
        /// <summary>
        /// Registered on the view model itself, so these values support binding but have no layout
        /// metadata.
        /// </summary>
        private static readonly DependencyProperty m_EnableDebugAnimation = DependencyProperty.Register("EnableDebugAnimation", typeof(bool), typeof(NodeWidgetViewModel));

        #endregion

        #region public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_graph">The graph where is the node.</param>
        /// <param name="_name">The name of the node.</param>
        /// <param name="_icon">The icon image path.</param>
        /// <param name="_headerColor">The color of the header of the node.</param>
        /// <param name="_id">The id of the node.</param>
        /// <param name="_typeId">The id of the type of the node.</param>
        public NodeWidgetViewModel(GraphCanvasViewModel _graph, string _name, string _icon, Color _headerColor, Guid _id, Guid _typeId) : base(_graph)
        {
            Name = _name;
            Icon = _icon;
            HeaderBrush = new SolidColorBrush(_headerColor);
            // Both pin collections start empty; pins are added afterwards by the caller.
            PinsInput = new ObservableCollection<PinWidgetViewModel>();
            PinsOutput = new ObservableCollection<PinWidgetViewModel>();
            m_Id = _id;
            m_TypeId = _typeId;
            EnableDebugAnimation = false;
        }

        /// <summary>
        /// Find a pin widget view model by its index from the collection.
        /// </summary>
        /// <param name="_globalPinId">The index of the pin, which is an input index then output index if there is no more inputs.</param>
        /// <returns>The matching PinWidgetViewModel.</returns>
        public PinWidgetViewModel GetPin(int _globalPinId)
        {
            // Global indices list all inputs first, then outputs: with 3 inputs, index 4 is output
            // 1. An index beyond both lists, or a negative one, throws.
            if (_globalPinId >= PinsInput.Count)
            {
                _globalPinId -= PinsInput.Count;
                return PinsOutput[_globalPinId];
            }

            return PinsInput[_globalPinId];
        }

        /// <summary>
        /// Get a PinWidgetViewModel by its pin Guid.
        /// </summary>
        /// <param name="_pinId">The pin identifier.</param>
        /// <returns>If the match is found, return the PinWidgetViewModel. Otherwise the method returns null.</returns>
        public PinWidgetViewModel GetPin(Guid _pinId)
        {
            // Inputs are searched before outputs, so if ids were ever duplicated the input pin
            // would win.
            foreach (PinWidgetViewModel pin in PinsInput)
            {
                if (pin.Id == _pinId) return pin;
            }

            foreach (PinWidgetViewModel pin in PinsOutput)
            {
                if (pin.Id == _pinId) return pin;
            }

            // Returns null when no pin has this id, so callers must check.
            return null;
        }

        #endregion

        #region private fields

        private Guid m_Id;

        private Guid m_TypeId;

        #endregion
    }

}
