/*
 * Where an entitlement came from: the broker or Titan.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum EntitlementSource
    {
        Broker,
        Titan
    }
}
