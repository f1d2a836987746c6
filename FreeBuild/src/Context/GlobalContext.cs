/*
 * Settings shared by every worker in a run, exposed to a property grid through DisplayName and
 * Browsable attributes. TreeRunner reads WorkingDir and FolderToClean before any worker runs, and
 * workers build their file paths from WorkingDir.
 */
using System.ComponentModel;

namespace FreeBuild.Context
{
    public class GlobalContext : IContext
    {
        [DisplayName("Project Name")]
        [Browsable(true)]
        public string ProjectName
        {
            get;
            set;
        }

        [DisplayName("Clean Project Name")]
        [Browsable(true)]
        public string CleanProjectName
        {
            get;
            set;
        }

        [DisplayName("Working Directory")]
        [Browsable(true)]
        public string WorkingDir
        {
            get;
            set;
        }

        [Browsable(true)]
        [DisplayName("Persistent Relative File Path")]
        public string PersistentRelativeFilePath
        {
            get;
            set;
        }

        [Browsable(true)]
        [DisplayName("Folders to delete (separated by ;)")]
        public string FolderToClean
        {
            get;
            set;
        }

        /// <summary>
        /// Combines WorkingDir with PersistentRelativeFilePath, so "C:\ci" and "state\info.xml"
        /// give "C:\ci\state\info.xml". A rooted relative path replaces WorkingDir entirely, as
        /// Path.Combine does.
        /// </summary>
        public string PersistentFilePath
        {
            get
            {
                return System.IO.Path.Combine(WorkingDir, PersistentRelativeFilePath);
            }
        }
    }
}
