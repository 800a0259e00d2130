/*
 * Payload pairing a server with error text; it is carried by ServerConnetionFailedEvent.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class ConnectionFailedEventArgs
    {
        public IServer Server { get; set; }
        public string Error { get; set; }
    }
}
