using Prism.Events;

namespace EvteTo.Horizon.Client.Events
{
    /// <summary>
    /// The misspelt name is the one publishers and subscribers use.
    /// </summary>
    public class ServerConnetionFailedEvent : PubSubEvent<ConnectionFailedEventArgs>
    {
    }
}
