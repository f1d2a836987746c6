/*
 * Plain serializable records hold a saved graph. A GraphState lists nodes, connections and global
 * parameters, and each node carries its own pins and parameters. Connections refer to nodes and
 * pins by Guid, not by object reference, and NodeFactory turns a NodeState back into a node
 * widget.
 */
using System;
using System.Collections.Generic;

namespace FreeBuildViewer.Dockable.Graph
{
    [Serializable]
    public class GraphState
    {
        /// <summary>
        /// All lists start empty, not null, so a fresh state can be filled or saved without null
        /// checks.
        /// </summary>
        public GraphState()
        {
            m_Nodes = new List<NodeState>();
            m_Connections = new List<ConnectionState>();
            m_GlobalContext = new List<ParameterState>();
        }

        public List<NodeState> m_Nodes;
        public List<ConnectionState> m_Connections;
        public List<ParameterState> m_GlobalContext;
    }

    [Serializable]
    public class NodeState
    {
        public NodeState()
        {
            m_Pins = new List<PinState>();
            m_Parameters = new List<ParameterState>();
        }
        
         public Guid m_Id;
         /// <summary>
         /// Worker type key that NodeFactory passes to GetWorkerDescription when the node is
         /// restored.
         /// </summary>
         public Guid m_TypeId;
         public double m_PositionX;
         public double m_PositionY;
         public List<PinState> m_Pins;
         public List<ParameterState> m_Parameters;
    }

    [Serializable]
    public class PinState
    {
        public Guid m_Id;
        public bool m_Input;
        public string m_Name;
    }

    [Serializable]
    public class ParameterState
    {
        public string m_Name;
        public object m_Value;
    }

    [Serializable]
    public class ConnectionState
    {
        public Guid m_BeginNode;
        public Guid m_EndNode;
        public Guid m_BeginPin;
        public Guid m_EndPin;

        public override string ToString()
        {
            return String.Format( "start ({0}, {1}) -> end ({2}, {3})", m_BeginNode, m_BeginPin, m_EndNode, m_EndPin );
        }
    }
}
