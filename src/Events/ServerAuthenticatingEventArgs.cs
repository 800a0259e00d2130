/*
 * Payload wrapping only the server, so fields can be added without changing subscribers.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class ServerAuthenticatingEventArgs
    {
        public IServer Server { get; set; }
    }
}
