using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    /// <summary>
    /// A partner application asks the client to shut down.
    /// </summary>
    public class ShutdownEvent : PubSubEvent
    {
    }
}
