/*
 * Builds a worker tree from the graph's nodes and connections, then runs it off the caller's
 * thread. Init clears each node's worker children, links each connection's end worker under its
 * start worker, and keeps the one worker that no connection points to as the root. StartAsyncRun
 * then runs that root on a thread-pool thread. The result goes to the m_AsyncRunOver subscriber.
 * m_IsRunning is shared between these paths, so Init must return true before StartAsyncRun is
 * called.
 */
using FreeBuild.Context;
using FreeBuild.Log;
using FreeBuild.Worker;
using FreeBuildViewer.DataContext;
using System;
using System.Collections.Generic;

namespace FreeBuildViewer.Dockable.Graph
{
    public class GraphRunner
    {
        //========================================================
        //                        Data Member
        //========================================================
        private IWorker m_Root;
        /// <summary>
        /// Set by StartAsyncRun and cleared by AsyncRunCallback; Init checks it.
        /// </summary>
        private bool m_IsRunning;
        /// <summary>
        /// Holds Run as one delegate instance, so the BeginInvoke and EndInvoke calls pair on the
        /// same delegate.
        /// </summary>
        private Func<GlobalContext, bool> m_AsyncRunner;
        /// <summary>
        /// Invoked on the thread-pool thread that finished the run, not on the thread that started
        /// it.
        /// </summary>
        public GraphRunOver m_AsyncRunOver;



        //========================================================
        //                Construction & Destruction
        //========================================================
        public GraphRunner()
        {
            m_Root = null;
            m_IsRunning = false;
            m_AsyncRunner = Run;
        }



        //========================================================
        //                        Init
        //========================================================
        public bool Init(List<NodeWidgetViewModel> _nodes, List<ConnectionViewModel> _connections)
        {
            // The tree of a run in progress is left alone, and no second run starts.
            if (m_IsRunning)
            {
                Logger.Error("The graph is already running.");
                return false;
            }

            List<IWorker> allWorkers = new List<IWorker>();
            foreach (var node in _nodes)
            {
                // Clearing first keeps a repeated Init from stacking the links of an earlier call
                // onto the new ones.
                node.Worker.RemoveAllChild();
                allWorkers.Add(node.Worker);
            }
            // For example, nodes A, B, C with A→B and B→C leave only A in the list, so A becomes
            // the root.
            foreach (var connection in _connections)
            {
                connection.StartPin.Node.Worker.AddChild(connection.EndPin.Node.Worker);
                allWorkers.Remove(connection.EndPin.Node.Worker);
            }

            // No nodes or a cycle leave zero candidates, and disconnected trees leave several;
            // m_Root then keeps its previous value.
            if (allWorkers.Count != 1)
            {
                Logger.Error("The root can't be found.");
                return false;
            }

            m_Root = allWorkers[0];

            return true;
        }



        //========================================================
        //                        Run
        //========================================================
        private bool Run(GlobalContext _globalContext)
        {
            // The root gets null as its parent argument.
            return m_Root.Run(_globalContext, null);
        }

        public void StartAsyncRun(GlobalContext _globalContext)
        {
            // Marked on the caller's thread before the run starts, so Init refuses until this
            // run's callback. BeginInvoke on the delegate runs Run on a thread-pool thread;
            // AsyncRunCallback is called on that thread when it finishes.
            m_IsRunning = true;
            m_AsyncRunner.BeginInvoke(_globalContext, AsyncRunCallback, null);
        }

        /// <summary>
        /// This deletate will called in the async task.
        /// </summary>
        private void AsyncRunCallback(IAsyncResult result)
        {
            // Cleared before EndInvoke, so a run that threw still lets the next Init through.
            m_IsRunning = false;

            bool res = false;
            try
            {
                // EndInvoke rethrows any exception from Run; res then stays false.
                res = m_AsyncRunner.EndInvoke(result);
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            finally
            {
                // Called in finally, so the subscriber hears back even after a failure, with
                // false.
                if (null != m_AsyncRunOver)
                    m_AsyncRunOver(res);

                Logger.Info(string.Format("The graph stopped with result {0}", res));
            }
        }



        //========================================================
        //                        Define
        //========================================================
        public delegate void GraphRunOver(bool _res);
    }
}
