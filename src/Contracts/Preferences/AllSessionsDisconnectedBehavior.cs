/*
 * Policy choices, nullable in IGroupPolicies when the policy is not set.
 */
namespace EvteTo.Horizon.Client.Contracts.Preferences
{
    public enum AllSessionsDisconnectedBehavior
    {
        LOGOUT,
        TIMEOUT,
        DISCONNECT
    }
}
