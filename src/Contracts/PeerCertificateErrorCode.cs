/*
 * Certificate error kinds; Unknown is 0 and so the default.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum PeerCertificateErrorCode
    {
        Unknown,
        Untrusted,
        Expired,
        NameMismatch,
        SelfSigned
    }
}
