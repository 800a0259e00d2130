/*
 * Prism pub-sub event carrying a PrelaunchFailedEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class PrelaunchFailedEvent : PubSubEvent<PrelaunchFailedEventArgs>
    {
    }
}
