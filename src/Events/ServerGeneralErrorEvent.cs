/*
 * Prism pub-sub event whose payload has a kind, a message and an optional exit code.
 */
using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    public class ServerGeneralErrorEvent : PubSubEvent<ServerGeneralErrorEventArgs>
    {
    }
}
