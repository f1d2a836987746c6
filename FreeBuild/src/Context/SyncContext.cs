/*
 * Output of the Perforce monitor: the open connection and repository, the depot path and stream to
 * sync, and the chosen changelist id.
 */
using Perforce.P4;

namespace FreeBuild.Context
{
    public class SyncContext : IContext
    {
        public Connection               m_P4Connection;
        public Repository               m_Repository;
        public string                   m_P4SyncPath;
        public string                   m_P4Stream;
        public int                      m_ChangelistId;

        public SyncContext() { }
    }
}
