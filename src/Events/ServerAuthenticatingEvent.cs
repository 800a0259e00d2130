/*
 * Prism pub-sub event carrying a ServerAuthenticatingEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class ServerAuthenticatingEvent : PubSubEvent<ServerAuthenticatingEventArgs>
    {
    }
}
