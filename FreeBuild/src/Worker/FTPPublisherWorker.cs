using FreeBuild.Context;
using System;
using System.ComponentModel;
using System.IO;

namespace FreeBuild.Worker
{
    /// <summary>
    /// Uploads every file under the input's local version folder to the FTP server, keeping the
    /// subfolder layout below a per-project, per-platform, per-changelist remote folder.
    /// </summary>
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

        public bool Init(string _ftpServer, string _ftpUserName, string _ftpPasseword)
        {
            this.m_FTPServer = _ftpServer;
            this.m_FTPUserName = _ftpUserName;
            this.m_FTPPassword = _ftpPasseword;
            return true;
        }

        public override bool Execute()
        {
            // Changelist id padded to at least five digits, so 42 becomes "00042"; ids above 99999
            // keep all their digits.
            string str = string.Format("{0:00000}", base.Input.m_ChangelistId);
            string str1 = Path.Combine(new string[] { "www", "freebuildversion", this.m_Global.CleanProjectName, base.Input.m_Platform.ToString(), str });
            FTPHelper fTPHelper = new FTPHelper(this.m_FTPServer, this.m_FTPUserName, this.m_FTPPassword);
            string[] files = Directory.GetFiles(base.Input.m_LocalVersionPath, "*.*", SearchOption.AllDirectories);
            for (int i = 0; i < (int)files.Length; i++)
            {
                string str2 = files[i];
                // Relative path is the part after the local root; the leading separator is trimmed
                // next so Path.Combine does not treat it as rooted and drop the remote prefix.
                string str3 = str2.Substring(base.Input.m_LocalVersionPath.Length);
                str3 = str3.TrimStart(new char[] { '/', '\\' });
                string str4 = Path.Combine(str1, str3);
                // FTP paths use forward slashes, so Windows separators from Path.Combine are
                // swapped, e.g. "www/freebuildversion/Game/x64/00042/bin/a.dll".
                str4 = str4.Replace('\\', '/');
                base.Info(string.Format("Upload {0} to {1}", str2, str4));
                fTPHelper.Publish(str2, str4);
            }
            base.Output.m_ChangelistId = base.Input.m_ChangelistId;
            base.Output.m_Platform = base.Input.m_Platform;
            return true;
        }
    }
}
