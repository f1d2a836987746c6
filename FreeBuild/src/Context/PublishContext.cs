/*
 * Output of the build and copy steps: the local build folder, the changelist id and the target
 * platform.
 */
namespace FreeBuild.Context
{
    public class PublishContext : IContext
    {
        public string                   m_LocalVersionPath;
        public int                      m_ChangelistId;
        public Platform                 m_Platform;

        public PublishContext() { }
    }
}
