/*
 * Runs a tree of workers depth first, parent before children, after deleting the configured
 * scratch folders. Each child receives its parent's Output as input, so the context types must
 * chain along each branch. A node that returns false or throws halts the whole walk: its children
 * are skipped and false propagates up, so no later sibling and no remaining child of an ancestor
 * runs. Listeners are told when each node starts and ends.
 */
using System;
using System.IO;
using FreeBuild.Context;
using FreeBuild.Log;

namespace FreeBuild.Tree
{
    public class TreeRunner
    {
        public             delegate         void OnExecuteNodeStartedDelegate(FreeBuild.Worker.IWorker _worker);
        public             delegate         void OnExecuteNodeEndedDelegate(FreeBuild.Worker.IWorker _worker);

        private             Worker.IWorker              m_Root;
        private             GlobalContext               m_Global;

        public              event           OnExecuteNodeStartedDelegate    OnExecuteNodeStarted;
        public              event           OnExecuteNodeEndedDelegate      OnExecuteNodeEnded;

        public TreeRunner(Worker.IWorker _root, GlobalContext _globalContext)
        {
            m_Root          = _root;
            m_Global        = _globalContext;
        }

        public bool Run()
        {
            CleanUp();
            // The root receives a null input.
            Execute(m_Root, null);

            return true;
        }

        private bool Execute(Worker.IWorker _node, IContext _input)
        {
            if ( OnExecuteNodeStarted != null )
                OnExecuteNodeStarted(_node);

            bool currentNodeSucceeded = false;
            // An exception counts as a failure: it is logged and currentNodeSucceeded stays false.
            try
            {
                currentNodeSucceeded = _node.Run(m_Global, _input);
            }
            catch ( Exception e )
            {
                Logger.Error(e.ToString());
            }

            // Raised even when the node failed, so every start event has a matching end event.
            if ( OnExecuteNodeEnded != null )
                OnExecuteNodeEnded(_node);

            if ( !currentNodeSucceeded )
                return false;

            // Children run in the order they were added, and each receives the parent's same
            // Output object.
            foreach (var child in _node.Children)
            {
                if (!Execute(child, _node.Output))
                    return false;
            }
            return true;

        }

        private void CleanUp()
        {
            // "Library;Temp;" yields two names, since empty entries from trailing or doubled
            // separators are dropped. Each name is resolved under WorkingDir and deleted with all
            // its contents.
            string[] folders = m_Global.FolderToClean.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach ( string folder in folders ) {
                string dir = Path.Combine(m_Global.WorkingDir, folder);
                if ( Directory.Exists(dir) ) {
                    Logger.Info("CLEANER : delete " + dir);
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
