/*
 * Keeps an observable list of id and name entries for the node browser, one per worker known to
 * WorkerMng. The list is filled from the workers already registered and grows as WorkerMng reports
 * new ones.
 */
using System.Collections.ObjectModel;
using System.Windows;
using FreeBuildViewer.WorkerManager;

namespace FreeBuildViewer.Dockable.NodeBrowser
{
    public class NodeBrowserDockableViewModel : DependencyObject
    {
        private static readonly DependencyProperty m_NodesList = DependencyProperty.Register( "NodesList", typeof ( ObservableCollection<NodeDescription> ), typeof ( NodeBrowserDockableViewModel ) );
        public ObservableCollection<NodeDescription> NodesList
        {
            get { return ( ObservableCollection<NodeDescription> )GetValue( m_NodesList ); }
            set { SetValue( m_NodesList, value ); }
        }

        public NodeBrowserDockableViewModel()
        {
            NodesList = new ObservableCollection<NodeDescription>();
            // Subscribing before the existing workers are copied means later additions are picked
            // up too; both paths go through the same handler.
            WorkerMng.Instance.OnWorkerAdded += WorkerManager_OnWorkerAdded;

            // init
            foreach (var worker in WorkerMng.Instance.Workers)
            {
                WorkerManager_OnWorkerAdded( worker );
            }
        }

        /// <summary>
        /// Only Id and Name are copied. Id is what the browser drags onto the canvas.
        /// </summary>
        void WorkerManager_OnWorkerAdded( WorkerDescription _addedWorker )
        {
            NodeDescription description = new NodeDescription();
            description.Id = _addedWorker.Id;
            description.Name = _addedWorker.Name;
            
            NodesList.Add( description );
        }
    }
}
