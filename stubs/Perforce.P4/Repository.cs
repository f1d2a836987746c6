// Stand-in for the Perforce .NET API's repository (see Server.cs): changelists are
// the depot folder's numbered sub-folders, those that change a file under one of the
// given paths when paths are given; clients are kept by the server for the
// life of the process.
using System.Collections.Generic;
using System.Linq;

namespace Perforce.P4
{
    public class Repository
    {
        private static Dictionary<string, Client> m_Clients = new Dictionary<string, Client>();

        public Server Server { get; private set; }
        public Connection Connection { get; private set; }

        public Repository(Server _server)
        {
            Server = _server;
            Connection = new Connection(_server);
        }

        public IList<Changelist> GetChangelists(Options _options, params FileSpec[] _files)
        {
            List<Changelist> changelists = new List<Changelist>();
            foreach (int id in Depot.Changelists(Server.Address.Uri))
            {
                if (_files.Length > 0 && !_files.Any(file => Depot.Touches(Server.Address.Uri, id, file.Path)))
                    continue;
                changelists.Add(new Changelist { Id = id });
            }
            return changelists;
        }

        /// <summary>
        /// The kept client of that name, else the spec of a new one on the options' stream.
        /// </summary>
        public Client GetClient(string _name, Options _options)
        {
            Client client;
            lock (m_Clients)
            {
                if (m_Clients.TryGetValue(Key(_name), out client))
                    return client;
            }
            ClientCmdOptions options = _options as ClientCmdOptions;
            return new Client { Name = _name, Stream = options == null ? null : options.Stream };
        }

        public Client CreateClient(Client _client)
        {
            lock (m_Clients)
            {
                m_Clients[Key(_client.Name)] = _client;
            }
            return _client;
        }

        private string Key(string _clientName)
        {
            return Depot.ClientKey(Server.Address.Uri, _clientName);
        }
    }
}
