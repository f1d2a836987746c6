/*
 * Packs the built version folder into a single zip archive inside a freshly emptied zip folder
 * under the working directory. The old folder is deleted and recreated with retries, the archive
 * is named from project, platform and changelist, and the output context then points at the zip
 * folder so a later step reading that path sees only the archive.
 */
using FreeBuild.Context;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;

namespace FreeBuild.Worker
{
    public class ZipWorker : BaseWorker<PublishContext, PublishContext>
    {
        public bool Init() { return true; }

        public ZipWorker()
        {
            m_WorkerName = "Zip";
        }

        public override bool Execute()
        {
            string zip_dir = Path.Combine(m_Global.WorkingDir, "zip");

            Info("Clean up previous zip compression.");
            var zip_dir_info = new DirectoryInfo(zip_dir);
            zip_dir_info.Refresh();
            // Deletion is retried while files are still locked, ten times a tenth of a second
            // apart; the last error leaves the method.
            int attempts = 0;
            while (zip_dir_info.Exists)
            {
                try 
                { 
                    zip_dir_info.Delete(true);
                    zip_dir_info.Refresh();
                }
                catch when (++attempts < 10) { Thread.Sleep(100); zip_dir_info.Refresh(); }
            }

            // Creation follows the same ten-attempt rule; the folder must exist before ZipFile
            // writes into it.
            attempts = 0;
            while(!zip_dir_info.Exists)
            {
                try
                {
                    zip_dir_info.Create();
                    zip_dir_info.Refresh();
                }
                catch when (++attempts < 10) { Thread.Sleep(100); zip_dir_info.Refresh(); }
            }

            string changelist_id = String.Format("{0:00000}", Input.m_ChangelistId);
            // Project Game, platform Win32 and changelist 42 give Game_Win32_00042.zip.
            string archive_name = String.Format("{0}_{1}_{2}.zip", m_Global.CleanProjectName, Input.m_Platform, changelist_id);

            string zip_path = Path.Combine(zip_dir, archive_name);
            bool is_zip_completed = false;

            // Only a DirectoryNotFoundException while the zip folder is missing is retried after
            // recreating the folder; any other failure, including a missing source folder, leaves
            // Execute.
            while (!is_zip_completed)
            {
                try 
                {
                    Info("Compressing...");
                    ZipFile.CreateFromDirectory(Input.m_LocalVersionPath, zip_path);
                    is_zip_completed = true;
                }
                catch (DirectoryNotFoundException) when (!Directory.Exists(zip_dir))
                {
                    Error("Zip directory not found. Create again the zip directory.");
                    zip_dir_info.Refresh();
                    zip_dir_info.Create();
                }
            }
            Info("File compressed in " + zip_path);

            Output.m_ChangelistId = Input.m_ChangelistId;
            // The folder, not the archive file, is passed on; it holds only this archive.
            Output.m_LocalVersionPath = zip_dir;
            Output.m_Platform = Input.m_Platform;

            return true;
        }
    }
}
