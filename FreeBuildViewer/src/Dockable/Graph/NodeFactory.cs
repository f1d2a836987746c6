/*
 * Builds node view models for the graph canvas, each holding a fresh worker instance of the type a
 * WorkerDescription names. A new node, reached by worker index or by type Guid, gets one input pin
 * and one output pin with new ids. A node restored from a NodeState instead keeps its saved id,
 * position, pins and pin ids, then copies saved parameters into matching worker properties. Pin
 * colors come from the context description of the worker's input or output context type.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Media;
using FreeBuild.Log;
using FreeBuild.Worker;
using FreeBuildViewer.DataContext;
using FreeBuildViewer.WorkerManager;

namespace FreeBuildViewer.Dockable.Graph
{
    public class NodeFactory
    {
        /// <summary>
        /// Header color shared by every node this factory builds.
        /// </summary>
        private static Color NodeHeaderColor = Color.FromRgb( 45, 45, 48 );

        /// <summary>
        /// The int indexes WorkerMng's worker list; it is the same Id the node browser puts in its
        /// drag data.
        /// </summary>
        public static NodeWidgetViewModel CreateNode( int _workerId, GraphCanvasViewModel _graph )
        {
            WorkerDescription description = WorkerMng.Instance.Workers[_workerId];
            NodeWidgetViewModel node = Internal_CreateNode( _graph, description, null, NodeFactory.NodeHeaderColor, Guid.NewGuid() );

            node.PinsInput.Add( new PinWidgetViewModel( node, "Input", GetPinColor( node.Worker.GetInputContextType() ), false, true, Guid.NewGuid() ) );
            node.PinsOutput.Add( new PinWidgetViewModel( node, "Ouput", GetPinColor( node.Worker.GetOutputContextType() ), false, false, Guid.NewGuid() ) );

            return node;
        }

        public static NodeWidgetViewModel CreateNode( Guid _workerTypeId, GraphCanvasViewModel _graph )
        {
            WorkerDescription description = WorkerMng.Instance.GetWorkerDescription( _workerTypeId );
            // An unknown type Guid gives null without logging. A known type goes through the int
            // overload, so the node gets new ids and default pins.
            return description == null ? null : CreateNode( description.Id, _graph );
        }

        public static NodeWidgetViewModel CreateNode( NodeState _nodeState, GraphCanvasViewModel _graph )
        {
            WorkerDescription description = WorkerMng.Instance.GetWorkerDescription( _nodeState.m_TypeId );
            // A missing type is logged and null is returned, so callers must handle a null node.
            if ( description == null )
            {
                string errorMessage = string.Format( "Cannot find the node type {0}", _nodeState.m_TypeId );
                Logger.Error( errorMessage );
                return null;
            }

            // The saved id is reused so connections stored by node and pin Guid can be matched
            // again.
            NodeWidgetViewModel node = Internal_CreateNode( _graph, description, null, NodeFactory.NodeHeaderColor, _nodeState.m_Id );
            node.Position = new System.Windows.Point( _nodeState.m_PositionX, _nodeState.m_PositionY );

            ObservableCollection<PinWidgetViewModel> pins;
            bool input;
            Color color;

            foreach ( PinState pinState in _nodeState.m_Pins )
            {
                // Each saved pin takes its collection and color from its direction. Pin names come
                // from the save, not from the worker.
                if ( pinState.m_Input )
                {
                    input = true;
                    color = GetPinColor( node.Worker.GetInputContextType() );
                    pins = node.PinsInput;
                }
                else
                {
                    input = false;
                    color = GetPinColor( node.Worker.GetOutputContextType() );
                    pins = node.PinsOutput;
                }

                PinWidgetViewModel pin = new PinWidgetViewModel( node, pinState.m_Name, color, false, input, pinState.m_Id );
                pins.Add( pin );
            }

            // Every public property of the worker type is looked up by name. Properties with no
            // saved entry keep the value the constructor gave, and saved entries with no matching
            // property are ignored. With duplicate names, Find takes the first, and a value whose
            // type does not fit the property makes SetValue throw.
            PropertyInfo[] infos = description.WorkerType.GetProperties();
            foreach ( PropertyInfo info in infos )
            {
                ParameterState val = _nodeState.m_Parameters.Find( item => item.m_Name == info.Name );
                if ( val != null )
                {
                    info.SetValue( node.Worker, val.m_Value );
                }
            }

            return node;
        }

        private static NodeWidgetViewModel Internal_CreateNode( GraphCanvasViewModel _graph, WorkerDescription _description, string _icon, Color _color, Guid _id )
        {
            // Activator.CreateInstance needs a public parameterless constructor on the worker
            // type. The node also records that type's GUID as its type id.
            NodeWidgetViewModel node = new NodeWidgetViewModel( _graph, _description.Name, _icon, _color, _id, _description.WorkerType.GUID )
            {
                Worker = ( IWorker )Activator.CreateInstance( _description.WorkerType )
            };

            return node;
        }

        private static Color GetPinColor( Type _contextType )
        {
            ContextDescription description = WorkerMng.Instance.GetContextDescription( _contextType );
            // Context types with no registered description get black pins.
            return description == null ? Colors.Black : description.PinColor;
        }
    }
}
