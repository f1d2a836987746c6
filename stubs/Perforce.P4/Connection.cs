// Stand-in for the Perforce .NET API's connection (see Server.cs): connecting
// fails when the depot folder is missing.
using System;
using System.IO;

namespace Perforce.P4
{
    public class Connection
    {
        private Server m_Server;
        private bool m_Connected;

        public string UserName { get; set; }
        public Client Client { get; set; }
        public TimeSpan CommandTimeout { get; set; }

        public Server Server
        {
            get { return m_Server; }
        }

        internal Connection(Server _server)
        {
            m_Server = _server;
        }

        public bool Connect(Options _options)
        {
            if (!Directory.Exists(m_Server.Address.Uri))
                throw new InvalidOperationException("Connect to server failed: no depot at " + m_Server.Address.Uri);
            m_Connected = true;
            return true;
        }

        public bool Login(string _password, Options _options, string _user)
        {
            CheckConnected();
            return true;
        }

        /// <summary>
        /// _tagged is ignored in this stub; in the Perforce API it asks for tagged output.
        /// </summary>
        public P4Command CreateCommand(string _cmd, bool _tagged, params string[] _args)
        {
            return new P4Command(this, _cmd, _args);
        }

        internal void CheckConnected()
        {
            if (!m_Connected)
                throw new InvalidOperationException("Not connected to " + m_Server.Address.Uri);
        }
    }
}
