/*
 * Holds the state of the node-graph canvas. Nodes and connections are kept in their own
 * collections and also in a combined Elements collection, alongside a selection list, pan offset,
 * zoom scale and a global context object. Each element's IsSelected property drives selection,
 * because its change callback adds the element to the graph's list or removes it, and deletion
 * then works through that list. GetState and SetState save and rebuild the graph from ids,
 * creating nodes before connections so that pins can be resolved. RunGraph passes everything to a
 * runner, and its per-node start and end events are queued onto the UI thread to toggle debug
 * animation.
 */
using FreeBuild.Worker;
using FreeBuildViewer.Dockable.Graph;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

using System.Windows;

namespace FreeBuildViewer.DataContext
{
    /// <summary>
    /// Base for anything the canvas can select. It holds its owning graph so that changing
    /// IsSelected keeps the graph's selection list in step.
    /// </summary>
    public class SelectableViewModel : DependencyObject
    {
        /// <summary>
        /// WPF calls the change callback only when the effective value changes, so setting true
        /// twice adds the element to the list once.
        /// </summary>
        private static readonly DependencyProperty m_IsSelected = DependencyProperty.Register("IsSelected", typeof(bool), typeof(SelectableViewModel), new PropertyMetadata(IsSelectedChanged));

        public bool IsSelected { get { return (bool)GetValue(m_IsSelected); } set { SetValue(m_IsSelected, value); } }

        private GraphCanvasViewModel m_Graph;
        public GraphCanvasViewModel Graph { get { return m_Graph; } }

        public SelectableViewModel(GraphCanvasViewModel _graph)
        {
            m_Graph = _graph;
        }

        /// <summary>
        /// Virtual so that derived view models can react to selection. An override that skips the
        /// base call leaves the graph's selection list out of step with the flag.
        /// </summary>
        public virtual void OnSelected()
        {
            m_Graph.AddToSelectionList(this);
        }

        public virtual void OnDeselected()
        {
            m_Graph.RemoveFromSelectionList(this);
        }

        static private void IsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectableViewModel model = (SelectableViewModel)d;
            bool _newValue = (bool)e.NewValue;

            // A true value registers the element with the graph and a false value unregisters it.
            // This is how UnselectAll and the delete methods empty the selection list.
            if (_newValue) { model.OnSelected(); } else { model.OnDeselected(); }
        }
    }

    /// <summary>
    /// A link from one pin to another. Constructing it does not mark the pins connected; that
    /// happens only when the graph's AddConnection takes it.
    /// </summary>
    public class ConnectionViewModel : SelectableViewModel
    {
        private static readonly DependencyProperty m_StartPin = DependencyProperty.Register("StartPin", typeof(PinWidgetViewModel), typeof(ConnectionViewModel));
        private static readonly DependencyProperty m_EndPin = DependencyProperty.Register("EndPin", typeof(PinWidgetViewModel), typeof(ConnectionViewModel));

        public PinWidgetViewModel StartPin { get { return (PinWidgetViewModel)GetValue(m_StartPin); } set { SetValue(m_StartPin, value); } }
        public PinWidgetViewModel EndPin { get { return (PinWidgetViewModel)GetValue(m_EndPin); } set { SetValue(m_EndPin, value); } }

        public ConnectionViewModel(GraphCanvasViewModel _graph, PinWidgetViewModel _start, PinWidgetViewModel _end) 
            : base(_graph)
        {
            StartPin = _start;
            EndPin = _end;
        }
    }

    public class GraphCanvasViewModel : DependencyObject
    {
        #region DependencyProperty
        /// <summary>
        /// Registered as dependency properties so the canvas view can bind to the collections, the
        /// drag state, the pan offset and the zoom scale.
        /// </summary>
        private static readonly DependencyProperty m_Nodes = DependencyProperty.Register("Nodes", typeof(ObservableCollection<NodeWidgetViewModel>), typeof(GraphCanvasViewModel));
        private static readonly DependencyProperty m_Connections = DependencyProperty.Register("Connections", typeof(ObservableCollection<ConnectionViewModel>), typeof(GraphCanvasViewModel));
        private static readonly DependencyProperty m_Elements = DependencyProperty.Register("Elements", typeof(ObservableCollection<object>), typeof(GraphCanvasViewModel));

        private static readonly DependencyProperty m_TempConnectionStart = DependencyProperty.Register("TempConnectionStart", typeof(PinWidgetViewModel), typeof(GraphCanvasViewModel));
        private static readonly DependencyProperty m_TempConnectionEndX = DependencyProperty.Register("TempConnectionEndX", typeof(double), typeof(GraphCanvasViewModel));
        private static readonly DependencyProperty m_TempConnectionEndY = DependencyProperty.Register("TempConnectionEndY", typeof(double), typeof(GraphCanvasViewModel));

        private static readonly DependencyProperty m_IsMakingConnection = DependencyProperty.Register("IsMakingConnection", typeof(bool), typeof(GraphCanvasViewModel));
        private static readonly DependencyProperty m_IsMovingCanvas = DependencyProperty.Register("IsMovingCanvas", typeof(bool), typeof(GraphCanvasViewModel));

        private static readonly DependencyProperty m_OriginOffset = DependencyProperty.Register("OriginOffset", typeof(Point), typeof(GraphCanvasViewModel));
        private static readonly DependencyProperty m_Scale = DependencyProperty.Register("Scale", typeof(double), typeof(GraphCanvasViewModel));
        #endregion

        #region Properties
        /// <summary>
        /// Nodes and Connections are private. Outside code reaches elements through Elements or
        /// through the Add and Delete methods, which keep all three collections matched.
        /// </summary>
        private ObservableCollection<NodeWidgetViewModel> Nodes { get { return (ObservableCollection<NodeWidgetViewModel>)GetValue(m_Nodes); } set { SetValue(m_Nodes, value); } }
        private ObservableCollection<ConnectionViewModel> Connections { get { return (ObservableCollection<ConnectionViewModel>)GetValue(m_Connections); } set { SetValue(m_Connections, value); } }
        public PinWidgetViewModel TempConnectionStart { get { return (PinWidgetViewModel)GetValue(m_TempConnectionStart); } set { SetValue(m_TempConnectionStart, value); } }
        public double TempConnectionEndX { get { return (double)GetValue(m_TempConnectionEndX); } set { SetValue(m_TempConnectionEndX, value); } }
        public double TempConnectionEndY { get { return (double)GetValue(m_TempConnectionEndY); } set { SetValue(m_TempConnectionEndY, value); } }

        public bool IsMakingConnection { get { return (bool)GetValue(m_IsMakingConnection); } set { SetValue(m_IsMakingConnection, value); } }
        public bool IsMovingCanvas { get { return (bool)GetValue(m_IsMovingCanvas); } set { SetValue(m_IsMovingCanvas, value); } }

        public Point OriginOffset { get { return (Point)GetValue(m_OriginOffset); } set { SetValue(m_OriginOffset, value); } }
        public double Scale { get { return (double)GetValue(m_Scale); } set { SetValue(m_Scale, value); } }

        public FreeBuild.Context.GlobalContext GlobalContext { get; set; }

        /// <summary>
        /// The setter raises OnHasChanged on every set, even when the value is unchanged. The Add
        /// and Delete methods guard with !HasChanged so that the event fires only on the first
        /// change. SetState goes through AddNode, so loading a state with at least one node also
        /// sets the flag to true.
        /// </summary>
        public bool HasChanged { get { return m_HasChanged; } set { m_HasChanged = value; if (OnHasChanged != null) { OnHasChanged(value); } } }
        private bool m_HasChanged;

        public ObservableCollection<object> Elements { get { return (ObservableCollection<object>)GetValue(m_Elements); } set { SetValue(m_Elements, value); } }

        #endregion

        #region Event
        public delegate void OnHasChangedDelegate(bool _hasChanged);
        public event OnHasChangedDelegate OnHasChanged;
        #endregion

        /// <summary>
        /// List to keep track of the things currently selected.
        /// </summary>
        private List<SelectableViewModel> Selection;

        /// <summary>
        /// The runner executes the graph. Its node events are handled by queuing work on this
        /// object's Dispatcher, so the Nodes collection and the animation flags are touched only on
        /// the thread that owns this object.
        /// </summary>
        private TreeRunnerWrapper m_Runner;

        public GraphCanvasViewModel()
        {
            Nodes = new ObservableCollection<NodeWidgetViewModel>();
            Connections = new ObservableCollection<ConnectionViewModel>();
            Elements = new ObservableCollection<object>();

            Selection = new List<SelectableViewModel>();

            TempConnectionStart = null;

            IsMakingConnection = false;
            IsMovingCanvas = false;

            OriginOffset = new Point(0, 0);  // Will handle zoom and pan transform.
            Scale = 1.0;

            GlobalContext = new FreeBuild.Context.GlobalContext();

            m_Runner = new TreeRunnerWrapper();
            m_Runner.OnExecuteNodeEnded += m_Runner_OnExecuteNodeEnded;
            m_Runner.OnExecuteNodeStarted += m_Runner_OnExecuteNodeStarted;

            m_HasChanged = false;
        }

        /// <summary>
        /// Turns on the debug animation of the node whose worker just started. BeginInvoke queues
        /// the lambda and returns at once, so the runner is not held up waiting for the UI.
        /// </summary>
        private void m_Runner_OnExecuteNodeStarted(IWorker _worker)
        {
            Action _act = () =>
            {
                // Matches the view model by reference to its worker. A worker with no view model
                // is logged and ignored rather than throwing.
                var _model = Nodes.FirstOrDefault(_node => _node.Worker == _worker);

                if(_model == null)
                {
                    FreeBuild.Log.Logger.Error("Can't find node " + _worker.WorkerName);
                    return;
                }

                // we take into acount that we dont want the user to change the state of the graph during the runtime so no need to remove the bool value.
                _model.EnableDebugAnimation = true;
            };

            Dispatcher.BeginInvoke(_act);
        }

        /// <summary>
        /// Mirror of the start handler: it finds the node by worker reference on the UI thread and
        /// switches its debug animation off.
        /// </summary>
        private void m_Runner_OnExecuteNodeEnded(IWorker _worker)
        {
            Action _act = () =>
            {
                var _model = Nodes.FirstOrDefault(_node => _node.Worker == _worker);

                if (_model == null)
                {
                    FreeBuild.Log.Logger.Error("Can't find node " + _worker.WorkerName);
                    return;
                }

                // we take into acount that we dont want the user to change the state of the graph during the runtime so no need to remove the bool value.
                _model.EnableDebugAnimation = false;
            };

            Dispatcher.BeginInvoke(_act);
        }

        /// <summary>
        /// Adds the node to both Nodes and Elements. It must later be removed through DeleteNode or
        /// ClearGraph to keep the two collections matched.
        /// </summary>
        public void AddNode(NodeWidgetViewModel _node)
        {
            Nodes.Add(_node);
            Elements.Add(_node);

            if (!HasChanged)
            {
                HasChanged = true;
            }
        }

        /// <summary>
        /// Marks both pins connected before adding. Duplicates are not checked here, and
        /// DoesConnectionExist is available for that check.
        /// </summary>
        public void AddConnection(ConnectionViewModel _connection)
        {
            _connection.StartPin.IsConnected = true;
            _connection.EndPin.IsConnected = true;

            Connections.Add(_connection);
            Elements.Add(_connection);

            if (!HasChanged)
            {
                HasChanged = true;
            }
        }

        #region public function
        /// <summary>
        /// Normally called from the IsSelected change callback. Calling it directly without setting
        /// IsSelected leaves the list and the flag disagreeing.
        /// </summary>
        public void AddToSelectionList(SelectableViewModel _element)
        {
            Selection.Add(_element);
        }

        public void RemoveFromSelectionList(SelectableViewModel _element)
        {
            Selection.Remove(_element);
        }

        /// <summary>
        /// The loop ends because DeleteNode and DeleteConnection each remove their element from
        /// Selection. Deleting a selected node also deletes its connections, which removes any of
        /// them that were selected too.
        /// </summary>
        public void DeleteSelectedElements()
        {
            while (Selection.Count != 0)
            {
                SelectableViewModel current = Selection[0];
                
                // first, comparing to NodeViewModel
                NodeWidgetViewModel node = current as NodeWidgetViewModel;
                ConnectionViewModel connection = current as ConnectionViewModel;

                if (node != null)
                {
                    DeleteNode(node);
                }
                else if (connection != null)
                {
                    DeleteConnection(connection);
                }
            }
        }

        /// <summary>
        /// Removes the node from both collections and from the selection, then deletes every
        /// connection whose start or end pin belongs to it.
        /// </summary>
        public void DeleteNode(NodeWidgetViewModel _node)
        {
            Elements.Remove(_node);
            Nodes.Remove(_node);
            RemoveFromSelectionList(_node);

            // Walks backwards because DeleteConnection shrinks Connections inside the loop. For
            // example, with three connections where index 1 is removed, index 0 is still visited
            // next and no entry is skipped.
            for (int i = Connections.Count - 1; i >= 0; --i)
            {
                ConnectionViewModel connection = Connections[i];
                if (connection.StartPin.Node == _node || connection.EndPin.Node == _node)
                {
                    DeleteConnection(connection);
                }
            }

            if (!HasChanged)
            {
                HasChanged = true;
            }
        }

        public void DeleteConnection(ConnectionViewModel _connection)
        {
            // A pin stays connected while another connection still uses it.
            Func<PinWidgetViewModel, bool> usedElsewhere = _pin => Connections.Any(_other => _other != _connection && (_other.StartPin == _pin || _other.EndPin == _pin));
            // Worked before the connection is removed. Example: pin P is used by connections A and
            // B, so deleting A leaves P connected, while a pin used only by A becomes unconnected.
            _connection.StartPin.IsConnected = usedElsewhere(_connection.StartPin);
            _connection.EndPin.IsConnected = usedElsewhere(_connection.EndPin);

            Elements.Remove(_connection);
            Connections.Remove(_connection);
            RemoveFromSelectionList(_connection);

            if (!HasChanged)
            {
                HasChanged = true;
            }
        }

        public void UnselectAll()
        {
            // loop and copy that won't casue error about collection modified.
            while (Selection.Count != 0)
            {
                // Setting the flag to false fires the change callback, which removes Selection[0].
                // The next element then moves to index 0 for the next pass.
                Selection[0].IsSelected = false;
            }
        }

        /// <summary>
        /// Clears only the three collections. Selection and HasChanged are left as they are, which
        /// is why SetState calls UnselectAll first.
        /// </summary>
        public void ClearGraph()
        {
            Elements.Clear();
            Nodes.Clear();
            Connections.Clear();
        }

        /// <summary>
        /// Linear search by Id that returns null when no node matches. SetState treats a null
        /// result as a connection that cannot be restored.
        /// </summary>
        public NodeWidgetViewModel GetNode(Guid _nodeId)
        {
            foreach (var node in Nodes)
            {
                if (node.Id == _nodeId)
                {
                    return node;
                }
            }

            return null;
        }

        #region state
        /// <summary>
        /// Saves each node's id, type and position, and its pins with an input flag, inputs first
        /// and then outputs. It also saves the node's browsable worker parameters, each connection
        /// as node and pin ids, and the global context's browsable properties.
        /// </summary>
        public GraphState GetState()
        {
            GraphState _state = new GraphState();

            // push the id of the node with there parameters in the state.
            foreach (var _node in Nodes)
            {
                NodeState _nodeState = new NodeState();

                _nodeState.m_Id = _node.Id;
                _nodeState.m_TypeId = _node.TypeId;
                _nodeState.m_PositionX = _node.Position.X;
                _nodeState.m_PositionY = _node.Position.Y;

                // store the pins
                foreach (var _pin in _node.PinsInput)
                {
                    PinState _pinState = new PinState();

                    _pinState.m_Id = _pin.Id;
                    _pinState.m_Input = true;
                    _pinState.m_Name = _pin.Name;

                    _nodeState.m_Pins.Add(_pinState);
                }

                foreach (var _pin in _node.PinsOutput)
                {
                    PinState _pinState = new PinState();

                    _pinState.m_Id = _pin.Id;
                    _pinState.m_Input = false;
                    _pinState.m_Name = _pin.Name;

                    _nodeState.m_Pins.Add(_pinState);
                }

                // Only worker properties carrying Browsable(true) are saved; see
                // GetState_Parameters.
                GetState_Parameters(_node.Worker, _nodeState.m_Parameters);

                _state.m_Nodes.Add(_nodeState);
            }

            // store the connection to keep information about it.
            foreach (var _connection in Connections)
            {
                ConnectionState _connectionState = new ConnectionState();

                _connectionState.m_BeginNode = _connection.StartPin.Node.Id;
                _connectionState.m_BeginPin = _connection.StartPin.Id;
                _connectionState.m_EndNode = _connection.EndPin.Node.Id;
                _connectionState.m_EndPin = _connection.EndPin.Id;

                _state.m_Connections.Add(_connectionState);
            }

            // The global context goes through the same Browsable(true) filter as the workers.
            GetState_Parameters(GlobalContext, _state.m_GlobalContext);

            return _state;
        }

        public void SetState(GraphState _state)
        {
            // remove all element of the graph.
            UnselectAll();
            // Order matters: UnselectAll empties Selection through the IsSelected callbacks while
            // the elements still exist, and only then does ClearGraph drop them.
            ClearGraph();

            // adding the nodes
            foreach (var node in _state.m_Nodes)
            {
                // The factory receives the saved node and this graph. A null result skips that
                // node, and any saved connection that refers to it is later skipped as well.
                var t_Node = NodeFactory.CreateNode(node, this);

                if (t_Node == null)
                {
                    string _message = string.Format("Error when creating an node of type {0}", node.m_TypeId);
                    FreeBuild.Log.Logger.Error(_message);
                    continue;
                }

                AddNode(t_Node);
            }

            // then adding the connections
            foreach (var connection in _state.m_Connections)
            {
                // get the start node.
                var t_StartNode = GetNode(connection.m_BeginNode);

                // Each lookup failure, whether start node, start pin, end node or end pin, logs
                // the connection and moves on. The graph is loaded without it rather than the load
                // being aborted.
                if (t_StartNode == null)
                {
                    FreeBuild.Log.Logger.Error("Can't find the start node in conection " + connection.ToString());
                    continue;
                }

                var t_StartPin = t_StartNode.GetPin(connection.m_BeginPin);

                if (t_StartPin == null)
                {
                    FreeBuild.Log.Logger.Error("Can't find the start pin in connection " + connection.ToString());
                    continue;
                }


                // get the end node
                var t_EndNode = GetNode(connection.m_EndNode);

                if (t_EndNode == null)
                {
                    FreeBuild.Log.Logger.Error("Can't find the end node in connection " + connection.ToString());
                    continue;
                }

                var t_EndPin = t_EndNode.GetPin(connection.m_EndPin);

                if (t_EndPin == null)
                {
                    FreeBuild.Log.Logger.Error("Can't fin the end pin in connection " + connection.ToString());
                    continue;
                }

                // Reached only when both nodes and both pins resolved. AddConnection marks the two
                // pins connected.
                var t_Connection = new ConnectionViewModel(this, t_StartPin, t_EndPin);
                AddConnection(t_Connection);
            }

            // Init the global context
            var t_Type = GlobalContext.GetType();
            // Restores the global context by matching public property names to saved parameter
            // names. Properties without a saved entry keep their current value, and
            // PropertyInfo.SetValue throws if a saved value cannot be assigned to the property's
            // type.
            var t_Properties = t_Type.GetProperties();

            foreach (var t_Property in t_Properties)
            {
                var t_ParamStateValue = _state.m_GlobalContext.Find(item => item.m_Name == t_Property.Name);
                if (t_ParamStateValue == null)
                    continue;

                t_Property.SetValue(GlobalContext, t_ParamStateValue.m_Value);
            }
        }

        /// <summary>
        /// Appends the name and current value of each public property marked Browsable(true). A
        /// property with no BrowsableAttribute is skipped, and so is one marked Browsable(false).
        /// </summary>
        private void GetState_Parameters(object _obj, List<ParameterState> _outParamList)
        {
            var t_Properties = _obj.GetType().GetProperties();

            foreach (var t_Property in t_Properties)
            {
                // filtering only the property that is displayable in the graph.
                var t_Browsable = t_Property.GetCustomAttribute<System.ComponentModel.BrowsableAttribute>();

                if (t_Browsable != null && t_Browsable.Browsable)
                {
                    ParameterState _parameterState = new ParameterState();

                    _parameterState.m_Name = t_Property.Name;
                    _parameterState.m_Value = t_Property.GetValue(_obj);

                    _outParamList.Add(_parameterState);
                }
            }
        }

        #endregion

        #region run
        /// <summary>
        /// ToList hands the runner copies of the collections, so adding or removing nodes
        /// afterwards does not change the lists the runner received.
        /// </summary>
        public void RunGraph()
        {
            // Give all elements to the runner
            bool _ret = m_Runner.Init(Nodes.ToList(), Connections.ToList(), GlobalContext);

            // If initialisation fails, the run is not started and only an error is logged.
            if (!_ret)
            {
                FreeBuild.Log.Logger.Error("The initialisation of the runner failed.");
                return;
            }

            // run the thread
            m_Runner.StartAsyncRun();
        }
        #endregion

        #region Graph information
        /// <summary>
        /// Inverse of GetMousePositionFromGraphPosition: subtract the pan offset, then divide by
        /// the scale. Example: mouse (110, 60), offset (10, 20) and scale 2 give graph (50, 20).
        /// </summary>
        public Point GetGraphPositionFromMousePosition(Point _mousePosition)
        {
            Point current = (Point)(_mousePosition - OriginOffset);

            current.X /= Scale;
            current.Y /= Scale;

            return current;
        }

        /// <summary>
        /// Scales first and then adds the offset. Example: graph (50, 20) with scale 2 and offset
        /// (10, 20) gives (110, 60).
        /// </summary>
        public Point GetMousePositionFromGraphPosition(Point _graphPosition)
        {
            Point p = _graphPosition;

            p.X *= Scale;
            p.Y *= Scale;

            return p + (Vector)OriginOffset;
        }
        #endregion

        #region Utility function
        /// <summary>
        /// Direction is ignored: a connection from pin A to pin B also counts as existing when
        /// asked about B to A.
        /// </summary>
        public bool DoesConnectionExist(Guid _startPinId, Guid _endPinId)
        {
            foreach (var connection in Connections)
            {
                // check if equal
                if (connection.StartPin.Id == _startPinId && connection.EndPin.Id == _endPinId)
                    return true;

                // check if reverse order
                if (connection.StartPin.Id == _endPinId && connection.EndPin.Id == _startPinId)
                    return true;
            }

            return false;
        }
        #endregion
        #endregion
    }
}
