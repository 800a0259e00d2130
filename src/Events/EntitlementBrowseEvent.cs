/*
 * Prism pub-sub event carrying an EntitlementBrowseEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class EntitlementBrowseEvent : PubSubEvent<EntitlementBrowseEventArgs>
    {
    }
}
