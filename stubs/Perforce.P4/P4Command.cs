// Stand-in for the Perforce .NET API's command (see Server.cs): "sync" of
// //path/...@N copies the depot's files at change N into the client's Root, the
// client's stream folder mapping onto Root, and deletes the files an earlier sync of
// that client brought in that the depot no longer holds under that path at N.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Perforce.P4
{
    public class StringList : List<string>
    {
        public StringList(IEnumerable<string> _items) : base(_items) { }

        public override string ToString()
        {
            return string.Join(" ", this);
        }
    }

    public class P4Command
    {
        private Connection m_Connection;

        public string Cmd { get; private set; }
        public StringList Args { get; private set; }

        internal P4Command(Connection _connection, string _cmd, string[] _args)
        {
            m_Connection = _connection;
            Cmd = _cmd;
            Args = new StringList(_args);
        }

        public void Run()
        {
            m_Connection.CheckConnected();
            if (Cmd != "sync")
                throw new NotSupportedException("Unknown command " + Cmd);

            Client client = m_Connection.Client;
            if (client == null || string.IsNullOrEmpty(client.Root))
                throw new InvalidOperationException("No client workspace set on the connection");

            foreach (string fileSpec in Args)
            {
                Sync(m_Connection.Server.Address.Uri, client, fileSpec);
            }
        }

        /// <summary>
        /// Without @N the latest change is synced; with it, the latest change up to N.
        /// </summary>
        private static void Sync(string _depot, Client _client, string _fileSpec)
        {
            int at = _fileSpec.LastIndexOf('@');
            string path = at < 0 ? _fileSpec : _fileSpec.Substring(0, at);
            IEnumerable<int> changes = Depot.Changelists(_depot);
            if (at >= 0)
            {
                int wanted = int.Parse(_fileSpec.Substring(at + 1));
                changes = changes.Where(id => id <= wanted);
            }
            if (!changes.Any())
                throw new InvalidOperationException(_fileSpec + " - no such file(s).");

            string changeDir = Path.Combine(_depot, changes.Max().ToString());
            bool recursive = path.EndsWith("/...");
            string local = Depot.LocalPath(changeDir, recursive ? path.Substring(0, path.Length - 4) : path);
            string streamDir = Depot.LocalPath(changeDir, _client.Stream ?? "//");

            string[] files = Depot.Files(changeDir, path);
            HashSet<string> synced = new HashSet<string>();
            foreach (string file in files)
            {
                if (!file.StartsWith(streamDir + Path.DirectorySeparatorChar))
                    continue;
                string relative = file.Substring(streamDir.Length + 1);
                synced.Add(relative);
                string target = Path.Combine(_client.Root, relative);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }

            // Files an earlier sync brought in that the depot no longer holds under the path go.
            HashSet<string> have = Depot.HaveList(_depot, _client.Name);
            lock (have)
            {
                foreach (string relative in have.Where(f => !synced.Contains(f)).ToList())
                {
                    string file = Path.Combine(streamDir, relative);
                    if (recursive ? !file.StartsWith(local + Path.DirectorySeparatorChar) : file != local)
                        continue;
                    File.Delete(Path.Combine(_client.Root, relative));
                    have.Remove(relative);
                }
                have.UnionWith(synced);
            }
        }
    }

    internal static class Depot
    {
        private static Dictionary<string, HashSet<string>> m_HaveLists = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// The files, relative to the client's Root, that syncs of that client brought in.
        /// </summary>
        public static HashSet<string> HaveList(string _depot, string _clientName)
        {
            string key = ClientKey(_depot, _clientName);
            lock (m_HaveLists)
            {
                HashSet<string> have;
                if (!m_HaveLists.TryGetValue(key, out have))
                    m_HaveLists[key] = have = new HashSet<string>();
                return have;
            }
        }

        /// <summary>
        /// A client is known by its depot folder and its name.
        /// </summary>
        public static string ClientKey(string _depot, string _clientName)
        {
            return Path.GetFullPath(_depot) + "|" + _clientName;
        }

        /// <summary>
        /// The numbered sub-folders of the depot folder.
        /// </summary>
        public static IEnumerable<int> Changelists(string _depot)
        {
            List<int> ids = new List<int>();
            foreach (string dir in Directory.GetDirectories(_depot))
            {
                int id;
                if (int.TryParse(Path.GetFileName(dir), out id))
                    ids.Add(id);
            }
            return ids;
        }

        /// <summary>
        /// The files under a depot path (//Game/main/... or one file) in the folder of a change.
        /// </summary>
        public static string[] Files(string _changeDir, string _path)
        {
            bool recursive = _path.EndsWith("/...");
            string local = LocalPath(_changeDir, recursive ? _path.Substring(0, _path.Length - 4) : _path);
            return recursive
                ? (Directory.Exists(local) ? Directory.GetFiles(local, "*", SearchOption.AllDirectories) : new string[0])
                : (File.Exists(local) ? new[] { local } : new string[0]);
        }

        /// <summary>
        /// A change touches a path when the files under it, names and contents, differ from those
        /// of the change before it.
        /// </summary>
        public static bool Touches(string _depot, int _id, string _path)
        {
            int[] before = Changelists(_depot).Where(id => id < _id).ToArray();
            string[] now = State(Path.Combine(_depot, _id.ToString()), _path);
            return before.Length == 0 ? now.Length > 0 : !now.SequenceEqual(State(Path.Combine(_depot, before.Max().ToString()), _path));
        }

        private static string[] State(string _changeDir, string _path)
        {
            return Files(_changeDir, _path)
                .Select(file => file.Substring(_changeDir.Length) + "|" + Convert.ToBase64String(File.ReadAllBytes(file)))
                .OrderBy(file => file, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// //Game/main in the folder of a change is that folder's Game/main.
        /// </summary>
        public static string LocalPath(string _changeDir, string _depotPath)
        {
            string relative = _depotPath.TrimStart('/').TrimEnd('/').Replace('/', Path.DirectorySeparatorChar);
            return relative.Length == 0 ? _changeDir : Path.Combine(_changeDir, relative);
        }
    }
}
