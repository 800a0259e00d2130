/*
 * Prism pub-sub event whose subscribers receive a BrokerTimeoutEventArgs payload.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class BrokerTimeoutEvent : PubSubEvent<BrokerTimeoutEventArgs>
    {
    }
}
