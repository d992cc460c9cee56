// Stand-in for the client service's (SC_CS) shared request object, which no registry serves:
// only the member that VelmeNia calls.
namespace SyreToShared.ServiceClientDTO
{
    public class SimpleRequest
    {
        public string Command { get; set; }
    }
}
