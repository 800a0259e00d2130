/*
 * Produces an IHorizonServer for a given client IServer.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Contracts
{
    public interface IHorizonServerFactory
    {
        IHorizonServer Create(IServer server);
    }
}
