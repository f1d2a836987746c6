// Stand-in for the Perforce .NET API's changelist (see Server.cs).
namespace Perforce.P4
{
    public class Changelist
    {
        public int Id { get; set; }
    }
}
