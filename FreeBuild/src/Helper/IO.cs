/*
 * Recursively deletes a folder tree, clearing each file's attributes first so that read-only files
 * can be removed.
 */
using System.IO;

namespace FreeBuild.Helper
{
    public class IO
    {
        public static void DeleteDirectory(string target_dir)
        {
            string[] files          = Directory.GetFiles(target_dir);
            string[] dirs           = Directory.GetDirectories(target_dir);

            foreach ( string file in files ) {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach ( string dir in dirs ) {
                IO.DeleteDirectory(dir);
            }

            // The folder's files and subfolders are already gone, so a non-recursive delete
            // suffices.
            Directory.Delete(target_dir, false);
        }
    }
}
