/*
 * Display protocols; INVALID is 0, so an unset field reads INVALID.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum RemoteProtocol
    {
        INVALID,
        PCOIP,
        RDP,
        BLAST
    }
}
