/*
 * Prism pub-sub event delivering a ServerAuthenticationFailedEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class ServerAuthenticationFailedEvent : PubSubEvent<ServerAuthenticationFailedEventArgs>
    {
    }
}
