/*
 * Input of the Unity build step: source root and changelist id.
 */
namespace FreeBuild.Context
{
    public class BuildContext : IContext
    {
        public string               m_SourcePath;
        public int                  m_ChangelistId;

        public BuildContext() { }
    }
}
