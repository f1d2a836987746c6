// Stand-in for the Perforce .NET API's client workspace (see Server.cs).
namespace Perforce.P4
{
    public enum ClientOption
    {
        None,
        Clobber,
    }

    /// <summary>
    /// A workspace: the stream folder of the depot maps onto Root.
    /// </summary>
    public class Client
    {
        public string Name { get; set; }
        public string Stream { get; set; }
        public string Root { get; set; }
        public ClientOption Options { get; set; }
    }
}
