using System;

namespace FreeBuildViewer.WindowManager
{
    /// <summary>
    /// Window type description.
    /// </summary>
    public class WindowDescription
    {
        /// <summary>
        /// Window identifier.
        /// </summary>
        public int      Id;

        /// <summary>
        /// Window title.
        /// </summary>
        public string   Title;

        /// <summary>
        /// Type of the dockable content that will be instanciated.
        /// </summary>
        public Type     DockableContentType;
    }

}
