/*
 * Prism pub-sub event delivering a FileInstallDoneEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class FileInstallDoneEvent : PubSubEvent<FileInstallDoneEventArgs>
    {
    }
}
