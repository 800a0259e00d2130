/*
 * Prism pub-sub event delivering a ClientVersionWarningEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class ClientVersionWarningEvent : PubSubEvent<ClientVersionWarningEventArgs>
    {
    }
}
