/*
 * Payload pairing a server with a flag for whether to sign out as well.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class ServerDisconnectRequestEventArgs
    {
        public IServer Server { get; set; }
        public bool SignOut { get; set; }
    }
}
