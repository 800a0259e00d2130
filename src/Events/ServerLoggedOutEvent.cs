using Prism.Events;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    /// <summary>
    /// Startup publishes it with a null payload to put the UI in its initial, not-connected state.
    /// </summary>
    public class ServerLoggedOutEvent : PubSubEvent<IServer>
    {
    }
}
