/*
 * Prism pub-sub event delivering a SwitchProtocolEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class SwitchProtocolEvent : PubSubEvent<SwitchProtocolEventArgs>
    {
    }
}
