/*
 * Builds a client session from its server, the SDK session and a set of group policies.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Contracts
{
    public interface ISessionFactory
    {
        ISession CreateSession(IServer server, IHorizonSession session, IGroupPolicies groupPolicies);
    }
}
