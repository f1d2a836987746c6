/*
 * Holds registries of worker types and context types, each context paired with a pin color, behind
 * one eagerly created instance. Workers get ids in registration order and are announced to
 * subscribers as they are added. Both registries are searched linearly by type.
 */
using FreeBuild.Context;
using FreeBuild.Worker;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace FreeBuildViewer.WorkerManager
{
    public class ContextDescription
    {
        public Type ContextType { get; set; }
        public Color PinColor { get; set; }
    }

    public class WorkerDescription
    {
        public Type WorkerType;
        public int Id;
        public string Name;
    }

    public class WorkerMng
    {
        public static WorkerMng Instance { get { return m_Instance; } }

        public List<WorkerDescription> Workers { get { return m_Workers; } }

        private static WorkerMng m_Instance = new WorkerMng();

        private List<WorkerDescription> m_Workers;
        private List<ContextDescription> m_Contexts;

        public delegate void OnWorkerAddedEvent(WorkerDescription _addedWorker);
        public event OnWorkerAddedEvent OnWorkerAdded;

        private WorkerMng()
        {
            m_Workers = new List<WorkerDescription>();
            m_Contexts = new List<ContextDescription>();
        }

        /// <summary>
        /// An instance of T is built only to read its WorkerName. The event fires after the add, so
        /// handlers already find the new entry in Workers.
        /// </summary>
        public void RegisterWorker<T>() where T : IWorker, new()
        {
            T worker = new T();
            WorkerDescription workerDesc = new WorkerDescription();
            workerDesc.Id = m_Workers.Count;
            workerDesc.Name = worker.WorkerName;
            workerDesc.WorkerType = typeof(T);

            m_Workers.Add(workerDesc);

            if (OnWorkerAdded != null)
            {
                OnWorkerAdded(workerDesc);
            }
        }

        /// <summary>
        /// Matches on Type.GUID and returns the first hit, or null when no registered worker type
        /// has that GUID.
        /// </summary>
        public WorkerDescription GetWorkerDescription(Guid _workerTypeId)
        {
            WorkerDescription res = null;
            foreach(WorkerDescription description in Instance.Workers){
                if (description.WorkerType.GUID == _workerTypeId)
                {
                    res = description;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Registering a type twice keeps both entries, and lookups return the first one.
        /// </summary>
        public void RegisterContext<T>(Color _pinColor) where T : IContext, new()
        {
            ContextDescription outDescription = new ContextDescription();
            outDescription.ContextType = typeof(T);
            outDescription.PinColor = _pinColor;

            m_Contexts.Add(outDescription);
        }

        /// <summary>
        /// Compares exact types, so a subclass of a registered context gets null.
        /// </summary>
        public ContextDescription GetContextDescription(Type _contextType)
        {
            foreach (ContextDescription context in m_Contexts)
            {
                if (context.ContextType == _contextType)
                {
                    return context;
                }
            }

            return null;
        }
    }
}
