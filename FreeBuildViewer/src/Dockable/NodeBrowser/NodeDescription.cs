/*
 * Id and name pair for one worker, shown in the node browser.
 */
namespace FreeBuildViewer.Dockable.NodeBrowser
{
    public class NodeDescription
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public NodeDescription()
        {}
    }
}
