/*
 * Prism pub-sub event delivering a SessionDisconnectedEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class SessionDisconnectedEvent : PubSubEvent<SessionDisconnectedEventArgs>
    {
    }
}
