/*
 * Certificate check modes, nullable in IGroupPolicies and non-null in IPreference.
 */
namespace EvteTo.Horizon.Client.Contracts.Preferences
{
    public enum CertificateVerifyMode
    {
        NoVerification,
        RejectInsecureConnections
    }
}
