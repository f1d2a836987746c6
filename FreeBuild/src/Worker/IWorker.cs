/*
 * Abstract base for a node in the worker tree. It holds the node's children, its input and output
 * contexts, and the Run contract that TreeRunner calls. It also reports the node's input and
 * output context types as Type objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FreeBuild.Context;

namespace FreeBuild.Worker
{
    public abstract class IWorker
    {
        protected List<IWorker>         m_Children;
        protected IContext              m_Input;
        protected IContext              m_Output;

        /// <summary>
        /// Returning false stops the tree walk at this node.
        /// </summary>
        public abstract bool            Run(GlobalContext _global, IContext _input);

        public abstract Type            GetInputContextType();
        public abstract Type            GetOutputContextType();

        public abstract string          WorkerName
        {
            get;
        }

        [Browsable(false)]
        public IContext Input
        {
            get { return m_Input; }
        }

        [Browsable(false)]
        public IContext Output
        {
            get { return m_Output; }
        }

        [Browsable(false)]
        public List<IWorker> Children
        {
            get { return m_Children; }
        }

        public IWorker()
        {
            m_Children              = new List<IWorker>();
        }

        /// <summary>
        /// Children run in insertion order, and the same worker added twice runs twice.
        /// </summary>
        public void AddChild(IWorker _child)
        {
            m_Children.Add(_child);
        }

        public void RemoveAllChild() 
        {
            m_Children.Clear();
        }
    }
}
