/*
 * Prism pub-sub event carrying a LaunchFailedEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class LaunchFailedEvent : PubSubEvent<LaunchFailedEventArgs>
    {
    }
}
