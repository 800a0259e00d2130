/*
 * Payload pairing a server with a message text; neither property is validated.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class BrokerTimeoutEventArgs
    {
        public IServer Server { get; set; }
        public string Message { get; set; }
    }
}
