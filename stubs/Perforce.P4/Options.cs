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
}
