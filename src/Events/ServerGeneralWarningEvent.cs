/*
 * Prism pub-sub event carrying a ServerGeneralWarningEventArgs payload to its subscribers.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class ServerGeneralWarningEvent : PubSubEvent<ServerGeneralWarningEventArgs>
    {
    }
}
