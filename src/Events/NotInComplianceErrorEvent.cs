/*
 * Prism pub-sub event delivering a NotInComplianceErrorEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class NotInComplianceErrorEvent : PubSubEvent<NotInComplianceErrorEventArgs>
    {
    }
}
