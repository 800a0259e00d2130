/*
 * Wraps an SDK entitlement, together with its server, in the client's IEntitlement.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Contracts
{
    public interface IEntitlementFactory
    {
        IEntitlement Create(IServer server, IHorizonEntitlement entitlement);
    }
}
