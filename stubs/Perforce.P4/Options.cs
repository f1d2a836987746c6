// Stand-in for the Perforce .NET API's command options (see Server.cs).
namespace Perforce.P4
{
    public class Options
    {
    }

    public enum ClientCmdFlags
    {
        None,
    }

    /// <summary>
    /// Options of the client command: the stream names the stream a new client is made for.
    /// </summary>
    public class ClientCmdOptions : Options
    {
        public string Stream { get; private set; }

        public ClientCmdOptions(ClientCmdFlags _flags, string _template, string _stream, int _serverId)
        {
            Stream = _stream;
        }
    }

    public enum ChangesCmdFlags
    {
        None,
    }

    public enum ChangeListStatus
    {
        Submitted,
    }

    /// <summary>
    /// Options of the changes command: the depot folder holds submitted changes only, so every
    /// status lists them all.
    /// </summary>
    public class ChangesCmdOptions : Options
    {
        public ChangesCmdOptions(ChangesCmdFlags _flags, string _clientName, int _maxItems, ChangeListStatus _status, string _userName)
        {
        }
    }

    /// <summary>
    /// A depot path such as //Game/main/... (a folder and all below it) or //Game/main/a.txt.
    /// </summary>
    public class FileSpec
    {
        internal string Path { get; private set; }

        public static FileSpec DepotSpec(string _path)
        {
            return new FileSpec { Path = _path };
        }
    }
}
