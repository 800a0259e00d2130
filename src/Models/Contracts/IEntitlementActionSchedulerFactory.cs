/*
 * Creates an entitlement action scheduler bound to one server.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.Contracts
{
    public interface IEntitlementActionSchedulerFactory
    {
        IEntitlementActionScheduler Create(IServer server);
    }
}
