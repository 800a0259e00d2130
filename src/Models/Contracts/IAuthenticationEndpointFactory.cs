/*
 * Creates the authentication endpoint object for a given server.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.Contracts
{
    public interface IAuthenticationEndpointFactory
    {
        IAuthenticationEndpoint Create(IServer server);
    }
}
