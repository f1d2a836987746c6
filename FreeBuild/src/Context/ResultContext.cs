/*
 * Changelist id and target platform, carried as a result context.
 */
namespace FreeBuild.Context
{
    public class ResultContext : IContext
    {
        public int      m_ChangelistId;
        public Platform m_Platform;

        public ResultContext() { }
    }
}
