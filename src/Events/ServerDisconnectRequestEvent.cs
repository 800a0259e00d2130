/*
 * Prism pub-sub event delivering a ServerDisconnectRequestEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class ServerDisconnectRequestEvent : PubSubEvent<ServerDisconnectRequestEventArgs>
    {
    }
}
