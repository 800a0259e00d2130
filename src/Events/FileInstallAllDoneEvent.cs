/*
 * Prism pub-sub event carrying a FileInstallAllDoneEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class FileInstallAllDoneEvent : PubSubEvent<FileInstallAllDoneEventArgs>
    {
    }
}
