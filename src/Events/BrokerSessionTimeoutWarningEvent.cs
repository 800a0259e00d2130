/*
 * Prism pub-sub event carrying a BrokerSessionTimeoutWarningEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class BrokerSessionTimeoutWarningEvent : PubSubEvent<BrokerSessionTimeoutWarningEventArgs>
    {
    }
}
