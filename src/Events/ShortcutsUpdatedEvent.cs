/*
 * Prism pub-sub event whose args ShortcutsInstallEmitter reads, subscribing on the UI thread.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class ShortcutsUpdatedEvent : PubSubEvent<ShortcutsUpdatedEventArgs>
    {
    }
}
