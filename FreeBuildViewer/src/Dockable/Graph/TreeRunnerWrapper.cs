/*
 * Turns the canvas nodes and connections into a worker tree and runs it on a background thread
 * through a TreeRunner. Init rebuilds every worker's child list from the connections and needs
 * exactly one worker that is no connection's end; that worker becomes the root. StartAsyncRun then
 * runs the tree, and AsyncRunCallback reports the boolean result through OnAsyncGraphRunOver. Node
 * start and end events from the runner are passed on through the wrapper's own events.
 */
using System;
using System.Collections.Generic;
using FreeBuild.Context;
using FreeBuild.Log;
using FreeBuild.Tree;
using FreeBuild.Worker;
using FreeBuildViewer.DataContext;
using FreeBuildViewer.WorkerManager;

namespace FreeBuildViewer.Dockable.Graph
{
    public class TreeRunnerWrapper
    {
        public delegate void AsynchGraphRunOverDelegate(bool _res);
        /// <summary>
        /// This is a public delegate field, not an event, so assigning it replaces any earlier
        /// handler.
        /// </summary>
        public AsynchGraphRunOverDelegate OnAsyncGraphRunOver;

        public event TreeRunner.OnExecuteNodeStartedDelegate OnExecuteNodeStarted;
        public event TreeRunner.OnExecuteNodeEndedDelegate OnExecuteNodeEnded;

        public TreeRunnerWrapper()
        {
            m_Runner = null;
            m_IsRunning = false;

            // Held as a Func so BeginInvoke and EndInvoke can run Run on a thread-pool thread and
            // fetch its result.
            m_AsyncRunner = Run;
        }

        public bool Init( List<NodeWidgetViewModel> _nodes, List<ConnectionViewModel> _connections, GlobalContext _globalContext )
        {
            // The tree of a run in progress is left alone, and no second run starts.
            if ( m_IsRunning )
            {
                Logger.Error( "The graph is already running." );
                return false;
            }

            List<IWorker> workers = new List<IWorker>();
            foreach ( NodeWidgetViewModel node in _nodes )
            {
                // Children are cleared first so links from an earlier Init do not pile up.
                node.Worker.RemoveAllChild();
                workers.Add( node.Worker );
            }

            foreach ( ConnectionViewModel con in _connections )
            {
                // Each connection makes its end worker a child of its start worker and drops it
                // from the root candidates. For example, A->B and A->C leave only A, the root. Two
                // unconnected nodes leave two candidates, and a cycle A->B, B->A leaves none, so
                // both fail. Removing a worker that is already gone does nothing.
                con.StartPin.Node.Worker.AddChild( con.EndPin.Node.Worker );
                workers.Remove( con.EndPin.Node.Worker );
            }

            // check if there a one root in the graph
            if ( workers.Count != 1 )
            {
                Logger.Error( "The root can't be found." );
                return false;
            }

            // Each successful Init replaces the previous runner. StartAsyncRun needs this runner,
            // since Run calls it.
            m_Runner = new TreeRunner( workers[0], _globalContext );
            m_Runner.OnExecuteNodeEnded += m_Runner_OnExecuteNodeEnded;
            m_Runner.OnExecuteNodeStarted += m_Runner_OnExecuteNodeStarted;

            return true;
        }

        void m_Runner_OnExecuteNodeStarted(IWorker _worker)
        {
            if ( OnExecuteNodeStarted != null )
            {
                OnExecuteNodeStarted( _worker );
            }
        }

        void m_Runner_OnExecuteNodeEnded(IWorker _worker)
        {
            if ( OnExecuteNodeEnded != null )
            {
                OnExecuteNodeEnded( _worker );
            }
        }

        private bool Run()
        {
            return m_Runner.Run();
        }

        public void StartAsyncRun()
        {
            // Marked on the caller's thread before the run starts, so Init refuses until this run's
            // callback. AsyncRunCallback, and so OnAsyncGraphRunOver, runs on a thread-pool
            // thread, not the UI thread.
            m_IsRunning = true;
            m_AsyncRunner.BeginInvoke( AsyncRunCallback, null );
        }

        private void AsyncRunCallback( IAsyncResult result )
        {
            // Cleared before the result is read, so a handler of OnAsyncGraphRunOver can call Init
            // again.
            m_IsRunning = false;
            bool graphRunningRes = false;
            try
            {
                // EndInvoke rethrows any exception from Run; it is logged and the result stays
                // false.
                graphRunningRes = m_AsyncRunner.EndInvoke( result );
            }
            catch ( Exception _e )
            {
                Logger.Error( _e.ToString() );
            }
            finally
            {
                if ( OnAsyncGraphRunOver != null )
                {
                    OnAsyncGraphRunOver( graphRunningRes );
                }

                Logger.Info( string.Format( "The graph stopped with result {0}", graphRunningRes ) );
            }
        }

        private TreeRunner m_Runner;
        private bool m_IsRunning;
        private Func<bool> m_AsyncRunner;
    }
}
