/*
 * The states a server certificate can be in, with Unknown as the default value.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum CertificateState
    {
        Unknown,
        Valid,
        SelfSigned,
        Invalid
    }
}
