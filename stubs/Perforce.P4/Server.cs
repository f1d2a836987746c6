// Stand-in for the Perforce server and its .NET API (no registry serves them): the
// "server" is a depot folder on this machine, whose numbered sub-folders hold the
// depot's files as they stand at that changelist (<depot>/12/Game/main/a.txt is
// //Game/main/a.txt at change 12).
namespace Perforce.P4
{
    /// <summary>
    /// Where the server is: here, the path of the depot folder.
    /// </summary>
    public class ServerAddress
    {
        public string Uri { get; private set; }

        public ServerAddress(string _uri)
        {
            Uri = _uri;
        }
    }

    public class Server
    {
        public ServerAddress Address { get; private set; }

        public Server(ServerAddress _address)
        {
            Address = _address;
        }
    }
}
