/*
 * Prism pub-sub event delivering an IdleTimeoutWarningEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class IdleTimeoutWarningEvent : PubSubEvent<IdleTimeoutWarningEventArgs>
    {
    }
}
