/*
 * The two kinds of entitlement: a desktop or an application.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum EntitlementType
    {
        Desktop,
        Application
    }
}
