/*
 * Prism pub-sub event carrying a SessionLaunchingEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class SessionLaunchingEvent : PubSubEvent<SessionLaunchingEventArgs>
    {
    }
}
