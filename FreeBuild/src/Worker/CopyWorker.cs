/*
 * Copies a file or a whole folder tree, both given relative to the working directory, then passes
 * the changelist and platform on with a new output path. A source that is neither a file nor a
 * folder fails the step. Existing destination files are overwritten and left writable.
 */
using System;
using System.ComponentModel;
using System.IO;
using FreeBuild.Context;
using FreeBuild.Log;

namespace FreeBuild.Worker
{
    public class CopyWorker : BaseWorker<PublishContext, PublishContext>
    {
        [DisplayName("Source (relative to working dir)")]
        [Browsable(true)]
        public string Src
        {
            get;
            set;
        }

        [Browsable(true)]
        [DisplayName("Destination (relative to working dir)")]
        public string Dst
        {
            get;
            set;
        }

        [DisplayName("Output Path (relative to working dir)")]
        [Browsable(true)]
        public string OutPath
        {
            get;
            set;
        }

        public CopyWorker()
        {
            m_WorkerName = "Copy";
        }

        public override bool Execute()
        {
            // A rooted Src or Dst replaces WorkingDir, as Path.Combine does.
            string src = Path.Combine(m_Global.WorkingDir, Src);
            string dst = Path.Combine(m_Global.WorkingDir, Dst);

            if (File.Exists(src)) 
            {
                CopyFile(src, dst);
            }
            else if (Directory.Exists(src))
            {
                // Create directory and subidirectories if necessary
                foreach (string dirPath in Directory.GetDirectories(src, "*", SearchOption.AllDirectories))
		        {
                    Logger.Info("Creating directory " + dirPath + "...");
                    // Mirrors each subfolder by substituting the destination for the source path:
                    // with Src "output" and Dst "publish", "C:\ci\output\Data" becomes
                    // "C:\ci\publish\Data".
                    Directory.CreateDirectory(dirPath.Replace(src, dst));
                }

                //Copy all the files
                foreach (string newPath in Directory.GetFiles(src, "*.*", SearchOption.AllDirectories))
		        {
                    Logger.Info("Copying " + newPath + "...");
                    string newDstPath = newPath.Replace(src, dst);
                    string dstDir = Path.GetDirectoryName(newDstPath);
                    // This also creates the destination root, which the folder loop never makes
                    // because GetDirectories lists only subfolders.
                    if ( !Directory.Exists(dstDir) )
			            Directory.CreateDirectory(dstDir);
                    CopyFile(newPath, newDstPath);
                }
            }
            else
            {
                Logger.Error("Can't find " + src);
                return false;
            }

            // Also reached when a source folder is empty, in which case nothing is copied and the
            // step still succeeds.
            Output.m_ChangelistId = Input.m_ChangelistId;
            // OutPath is independent of Dst: the next step receives WorkingDir combined with
            // OutPath, whatever was copied.
            Output.m_LocalVersionPath = Path.Combine(m_Global.WorkingDir, OutPath);
            Output.m_Platform = Input.m_Platform;
            return true;
        }

        public void CopyFile(string _src, string _dst)
        {
            Logger.Info("Copying " + _src + " to " + _dst + "...");
            
            // The third argument allows an existing destination file to be overwritten.
            File.Copy(_src, _dst, true);

            // Readonly might have been copied if the other file was marked read only earlier.
            // Make sure it's visible by other users.
            FileInfo dstInfo = new FileInfo(_dst);
            // FileInfo caches attributes, so it is refreshed before the read-only flag is cleared
            // and again afterwards.
            dstInfo.Refresh();
            dstInfo.IsReadOnly = false;
            dstInfo.Refresh();
        }
    }
}
