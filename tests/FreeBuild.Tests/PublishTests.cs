/*
 * Tests the FTP and mail publishers against real servers started with LoopbackServer. The FTP test
 * uploads a local version folder to a pyftpdlib server that serves a temp folder. It checks where
 * each file lands, then runs the upload again against a server whose user has no write rights and
 * expects a WebException. The mail test starts a bundled SMTP script with a certificate and key.
 * It sends a result mail, reads it back from a maildir, and then expects an SmtpException when the
 * password is wrong.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using FreeBuild.Context;
using FreeBuild.Worker;
using Xunit;

namespace FreeBuild.Tests
{
    public class PublishTests
    {
        [Fact]
        public void FtpPublishUploadsEveryFileUnderTheVersionFolder()
        {
            using (var temp = new TempFolder())
            {
                // A file in a nested subfolder checks that the upload goes below the top level and
                // not just through its files.
                temp.Write("zip/Game_Win64_00042.zip", "archive");
                temp.Write("zip/extra/notes.txt", "notes");
                string served = Path.Combine(temp.Path, "served");
                Directory.CreateDirectory(served);
                int port = LoopbackServer.FreePort();
                // "-w" gives the user write rights, and "-d" sets the served root. "-u" and "-P"
                // set the login the worker must use.
                using (new LoopbackServer(port, "-m", "pyftpdlib", "-i", "127.0.0.1", "-p", port.ToString(), "-w", "-d", served, "-u", "builder", "-P", "secret"))
                {
                    var worker = new FTPPublisherWorker();
                    // The host and port are passed as one "host:port" string.
                    worker.Init("127.0.0.1:" + port, "builder", "secret");
                    var input = new PublishContext { m_LocalVersionPath = Path.Combine(temp.Path, "zip"), m_ChangelistId = 42, m_Platform = Platform.Win64 };

                    Assert.True(worker.Run(new GlobalContext { CleanProjectName = "Game" }, input));

                    // The target path is built from CleanProjectName "Game", platform Win64 and
                    // changelist 42 padded to five digits, which gives "Game/Win64/00042".
                    string version = Path.Combine(served, "www/freebuildversion/Game/Win64/00042");
                    Assert.Equal("archive", File.ReadAllText(Path.Combine(version, "Game_Win64_00042.zip")));
                    Assert.Equal("notes", File.ReadAllText(Path.Combine(version, "extra/notes.txt")));
                    // The output carries the changelist and platform on to any later worker.
                    Assert.Equal(42, worker.Output.m_ChangelistId);
                    Assert.Equal(Platform.Win64, worker.Output.m_Platform);
                }

                // A user without write rights: the folders exist, the upload is refused.
                port = LoopbackServer.FreePort();
                // These are the same arguments as before, minus "-w", and the server serves the
                // same folder.
                using (new LoopbackServer(port, "-m", "pyftpdlib", "-i", "127.0.0.1", "-p", port.ToString(), "-d", served, "-u", "builder", "-P", "secret"))
                {
                    var worker = new FTPPublisherWorker();
                    worker.Init("127.0.0.1:" + port, "builder", "secret");
                    var input = new PublishContext { m_LocalVersionPath = Path.Combine(temp.Path, "zip"), m_ChangelistId = 42, m_Platform = Platform.Win64 };
                    // A refused upload makes Run throw, not return false.
                    Assert.Throws<WebException>(() => worker.Run(new GlobalContext { CleanProjectName = "Game" }, input));
                }
            }
        }

        [Fact]
        public void MailIsSentThroughTlsWithCredentialsAndWrongOnesFail()
        {
            using (var temp = new TempFolder())
            {
                string maildir = Path.Combine(temp.Path, "maildir");
                // The server script is read from the test assembly's output folder.
                string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "smtp_server.py");
                // The worker is given no port, so the server takes the fixed port 587. The key and
                // certificate are read from system paths outside the temp folder.
                using (new LoopbackServer(587, script, maildir, "builder", "secret",
                    "/usr/local/share/ca-certificates/freebuild-localhost.crt", "/etc/ssl/private/freebuild-localhost.key"))
                {
                    var global = new GlobalContext { ProjectName = "My Game", CleanProjectName = "MyGame" };
                    var input = new ResultContext { m_ChangelistId = 42, m_Platform = Platform.Win64 };
                    var worker = new MailWorker { Host = "localhost", Username = "builder", Password = "secret", From = "build@localhost", To = "team@localhost" };

                    Assert.True(worker.Run(global, input));

                    // Assert.Single fails if the maildir's new folder holds no message or more
                    // than one.
                    string message = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(maildir, "new"))));
                    // The subject uses ProjectName "My Game", with its space, and not
                    // CleanProjectName.
                    Assert.Contains("Subject: [My Game] Version 42 available on Win64", message);
                    Assert.Contains("text/html", message);
                    Assert.Contains("<a href=\"http://www.builds.example/freebuildversion/freebuild.php\">here</a>", message);
                    Assert.Equal(42, worker.Output.m_ChangelistId);

                    worker.Password = "wrong";
                    // The same worker is reused with only the password changed. ThrowsAny also
                    // accepts types derived from SmtpException.
                    Assert.ThrowsAny<SmtpException>(() => worker.Run(global, input));
                }
            }
        }
    }
}
