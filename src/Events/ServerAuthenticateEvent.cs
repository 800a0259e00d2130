/*
 * Prism pub-sub event whose payload is an IAuthenticationScreen, not a server.
 */
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class ServerAuthenticateEvent : PubSubEvent<IAuthenticationScreen>
    {
    }
}
