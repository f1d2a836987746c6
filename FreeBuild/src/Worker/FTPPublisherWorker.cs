/*
 * Uploads a built version folder to an FTP server one file at a time, keeping its folder layout
 * under a remote directory named by project, platform and changelist. Server, user name and
 * password come from the editable properties or Init and go to an FTPHelper made for each run;
 * Execute reads path, platform and changelist from the input and passes platform and changelist on
 * unchanged.
 */
using FreeBuild.Context;
using System;
using System.ComponentModel;
using System.IO;

namespace FreeBuild.Worker
{
    public class FTPPublisherWorker : BaseWorker<PublishContext, ResultContext>
    {
        [DisplayName("Server")]
        [Browsable(true)]
        public string m_FTPServer
        {
            get;
            set;
        }

        [DisplayName("Username")]
        [Browsable(true)]
        public string m_FTPUserName
        {
            get;
            set;
        }

        [Browsable(true)]
        [DisplayName("Password")]
        [Editor(typeof(FreeBuild.CustomEditor.PasswordEditor), typeof(FreeBuild.CustomEditor.PasswordEditor))]
        public string m_FTPPassword
        {
            get;
            set;
        }

        public FTPPublisherWorker()
        {
            this.m_WorkerName = "FTP Publisher";
        }

        public bool Init(string _ftpServer, string _ftpUserName, string _ftpPassword)
        {
            this.m_FTPServer = _ftpServer;
            this.m_FTPUserName = _ftpUserName;
            this.m_FTPPassword = _ftpPassword;
            return true;
        }

        public override bool Execute()
        {
            // Changelist numbers are zero-padded to five digits, so 42 becomes 00042; longer
            // numbers keep all their digits.
            string changelistId = string.Format("{0:00000}", Input.m_ChangelistId);
            // For project Game, platform Win32 and changelist 42 this gives
            // www/freebuildversion/Game/Win32/00042 once separators become slashes below.
            string remoteVersionDir = Path.Combine(new string[] { "www", "freebuildversion", this.m_Global.CleanProjectName, Input.m_Platform.ToString(), changelistId });
            FTPHelper ftpHelper = new FTPHelper(this.m_FTPServer, this.m_FTPUserName, this.m_FTPPassword);
            string[] files = Directory.GetFiles(Input.m_LocalVersionPath, "*.*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                string localFile = files[i];
                string relativePath = localFile.Substring(Input.m_LocalVersionPath.Length);
                // Leading separators are stripped because Path.Combine drops the first part when
                // the second starts with one.
                relativePath = relativePath.TrimStart(new char[] { '/', '\\' });
                string remoteFile = Path.Combine(remoteVersionDir, relativePath);
                // FTP paths need forward slashes, while Path.Combine uses backslashes on Windows.
                remoteFile = remoteFile.Replace('\\', '/');
                Info(string.Format("Upload {0} to {1}", localFile, remoteFile));
                ftpHelper.Publish(localFile, remoteFile);
            }
            Output.m_ChangelistId = Input.m_ChangelistId;
            Output.m_Platform = Input.m_Platform;
            return true;
        }
    }
}
