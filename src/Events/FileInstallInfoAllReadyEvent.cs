/*
 * Prism pub-sub event carrying a FileInstallInfoAllReadyEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class FileInstallInfoAllReadyEvent : PubSubEvent<FileInstallInfoAllReadyEventArgs>
    {
    }
}
