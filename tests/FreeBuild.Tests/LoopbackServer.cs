/*
 * Starts a python3 server process for a test and blocks until its TCP port accepts a connection.
 * Standard output and standard error are gathered into one shared buffer. If the process exits, or
 * 20 seconds pass before a connection succeeds, the process is stopped and an exception with the
 * gathered output is thrown. FreePort chooses a port for the server, and Dispose ends the process
 * and waits for it.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FreeBuild.Tests
{
    /// <summary>
    /// A real server from Debian's Python packages, started on a loopback port for one test and
    /// killed after it.
    /// </summary>
    public class LoopbackServer : IDisposable
    {
        private Process m_Process;
        private StringBuilder m_Output = new StringBuilder();

        public LoopbackServer(int _port, params string[] _pythonArgs)
        {
            // Each argument is wrapped in double quotes and joined with spaces, so "-d" and
            // "/tmp/a b" become "\"-d\" \"/tmp/a b\"" and a path with a space stays one argument.
            var start = new ProcessStartInfo("/usr/bin/python3", string.Join(" ", Array.ConvertAll(_pythonArgs, arg => "\"" + arg + "\""))) {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            m_Process = Process.Start(start);
            // Both handlers can run at the same time on different threads, so they append under a
            // lock on the shared builder.
            m_Process.OutputDataReceived += (sender, e) => { lock (m_Output) m_Output.AppendLine(e.Data); };
            m_Process.ErrorDataReceived += (sender, e) => { lock (m_Output) m_Output.AppendLine(e.Data); };
            m_Process.BeginOutputReadLine();
            m_Process.BeginErrorReadLine();

            for (DateTime end = DateTime.Now.AddSeconds(20); !m_Process.HasExited && DateTime.Now < end; Thread.Sleep(100))
            {
                try
                {
                    // A connection that succeeds means the server is listening. It is closed at
                    // once and the constructor returns.
                    using (new TcpClient("127.0.0.1", _port))
                        return;
                }
                catch (SocketException) { }
            }
            // Reached when the process has exited or the deadline has passed. Stopping the process
            // here keeps it from outliving the failed test.
            Dispose();
            throw new InvalidOperationException("The server did not start on port " + _port + ":\n" + m_Output);
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port. The listener is stopped so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
                m_Process.Kill();
            // Waiting after Kill lets the next test reuse the port and folders.
            m_Process.WaitForExit();
        }
    }
}
