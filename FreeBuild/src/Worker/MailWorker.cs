/*
 * Sends an HTML notice mail over SMTP once a version is published, naming the project, changelist
 * and platform from the input and linking to the download page. Host, credentials and addresses
 * come from the editable properties; Execute passes changelist and platform on unchanged.
 */
using FreeBuild.Context;
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;

namespace FreeBuild.Worker
{
    public class MailWorker : BaseWorker<ResultContext, ResultContext>
    {
        [DisplayName("Host")]
        [Browsable(true)]
        public string Host { get; set; }

        [DisplayName("Username")]
        [Browsable(true)]
        public string Username { get; set; }

        [DisplayName("Password")]
        [Editor(typeof(FreeBuild.CustomEditor.PasswordEditor), typeof(FreeBuild.CustomEditor.PasswordEditor))]
        [Browsable(true)]
        public string Password { get; set; }

        [DisplayName("From")]
        [Browsable(true)]
        public string From { get; set; }

        [DisplayName("To")]
        [Browsable(true)]
        public string To { get; set; }

        public bool Init() { return true; }

        public MailWorker()
        {
            m_WorkerName = "Mail";
        }

        public override bool Execute()
        {
            var archiveUrl = "http://www.builds.example/freebuildversion/freebuild.php";

            using (var mail = new MailMessage(this.From, this.To))
            using (var client = new SmtpClient())
            {
                // Port 587 with EnableSsl set means the connection is upgraded to TLS before the
                // credentials are sent.
                client.Port = 587;
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                client.Credentials = new NetworkCredential(this.Username, this.Password);
                client.EnableSsl = true;
                client.Host = this.Host;

                // For project Game, changelist 42 and platform Win32 the subject reads [Game]
                // Version 42 available on Win32; the number is not zero-padded here.
                mail.Subject = String.Format("[{0}] Version {1} available on {2}", m_Global.ProjectName, Input.m_ChangelistId, Input.m_Platform);
                mail.Body = String.Format("A new version is available to download <a href=\"{0}\">here</a>", archiveUrl);
                mail.IsBodyHtml = true;

                // A failed send throws out of Execute, so the output context is left unfilled.
                client.Send(mail);
            }

            Output.m_ChangelistId = Input.m_ChangelistId;
            Output.m_Platform = Input.m_Platform;
            return true;
        }
    }
}
