/*
 * Uploads a local file to an FTP server, first creating any missing folders on the destination
 * path. Publish is the public entry point: it derives the destination folder, checks it with a
 * directory-listing request and, if that fails, walks the path creating each missing level before
 * streaming the file. Every request is built from the server address, a relative path and the
 * credentials fixed in the constructor. A single 1 MiB buffer owned by the instance is reused by
 * every upload.
 */
using System;
using System.Net;
using System.IO;

namespace FreeBuild
{
    public class FTPHelper
    {
        /// <summary>
        /// Chunk size for copying during an upload: 1,048,576 bytes.
        /// </summary>
        private const int BUFFER_LENGTH = 1024 * 1024;

        string m_ServerIp;
        string m_Username;
        string m_Password;
        NetworkCredential m_Credentials;
        byte[] m_Buffer;

        public FTPHelper(string _serverIp, string _username, string _password)
        {
            m_ServerIp      = _serverIp;
            m_Username      = _username;
            m_Password      = _password;
            m_Credentials   = new NetworkCredential(m_Username, m_Password);
            m_Buffer        = new byte[BUFFER_LENGTH];
        }

        public void Publish(string _srcFilename, string _dstFilename)
        {
            string dir = Path.GetDirectoryName(_dstFilename);
            // Path.GetDirectoryName can return Windows separators, but FTP URIs need forward
            // slashes, so "builds\42\game.zip" gives the folder "builds/42".
            dir = dir.Replace('\\', '/');
            if (!DirectoryExists(dir)) 
            {
                MakeDirectory(dir);
            }

            UploadFile(_srcFilename, _dstFilename);
        }

        private void MakeSingleDirectory(string _directory)
        {
            FtpWebRequest request   = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + m_ServerIp + "/" + _directory));
            request.Credentials     = m_Credentials;
            request.Method          = WebRequestMethods.Ftp.MakeDirectory;
            // Closing the response completes the request. Any error reply surfaces as an exception
            // from GetResponse and propagates to Publish's caller.
            request.GetResponse().Close();
        }

        private bool DirectoryExists(string _directory)
        {
            // A trailing slash makes the URI name a folder, so the listing targets its contents.
            if (!_directory.EndsWith("/"))
                _directory += "/";

            FtpWebRequest request   = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + m_ServerIp + "/" + _directory));
            request.Credentials     = m_Credentials;
            request.Method          = WebRequestMethods.Ftp.ListDirectory;
            // Any failure of the listing, not only a missing folder, is reported as absent, and
            // Publish then tries to create the folder.
            try 
            {
                using (var resp = (FtpWebResponse)request.GetResponse())
                {
               
                }
                return true;
            }
            catch 
            {
                return false;
            }
        }

        private void UploadFile(string _srcFilename, string _dstFilename)
        {
            FileInfo fileInfo = new FileInfo(_srcFilename);
            FtpWebRequest request   = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + m_ServerIp + "/" + _dstFilename));
            request.Credentials     = m_Credentials;
            // KeepAlive false closes the control connection once this request finishes. UseBinary
            // sends the bytes unchanged, and ContentLength announces the file size.
            request.KeepAlive       = false;
            request.UseBinary       = true;
            request.ContentLength   = fileInfo.Length;
            request.Method          = WebRequestMethods.Ftp.UploadFile;


            FileStream fs           = fileInfo.OpenRead();
            try
            {
               
                using (Stream strm = request.GetRequestStream())
                {
                    int contentLength;

                    // Copies until Read returns 0 at end of file. Each pass writes only the bytes
                    // actually read, which can be fewer than the buffer length.
                    while ( ( contentLength = fs.Read( m_Buffer, 0, BUFFER_LENGTH ) ) != 0 )
                    {
                        strm.Write( m_Buffer, 0, contentLength );
                    }
                }
            }
            catch ( Exception e )
            {
                // Errors are written to the console and passed on, so the upload fails.
                Console.Write(e.ToString());
                throw;
            }
            finally
            {
                // The source file is closed whether the upload succeeds or throws.
                fs.Close();
            }
        }

        private void MakeDirectory(string _directory)
        {
            // Each level is checked and created in turn, parents first: "builds/42" checks and
            // makes "builds/" and then "builds/42/". Empty segments from doubled slashes are
            // dropped.
            string[] dir    = _directory.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string current  = string.Empty;
            for (int i = 0; i < dir.Length; ++i) {
                current += dir[i] + "/";
                if (!DirectoryExists(current))
                    MakeSingleDirectory(current);
            }
        }
    }
}
