/*
 * Prism pub-sub event whose payload is an AppAssociationUpdatedEventArgs instance.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class AppAssociationUpdatedEvent : PubSubEvent<AppAssociationUpdatedEventArgs>
    {
    }
}
