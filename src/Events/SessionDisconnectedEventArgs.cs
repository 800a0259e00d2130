/*
 * Settable payload pairing a session with the error text of its disconnection.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class SessionDisconnectedEventArgs
    {
        public ISession Session { get; set; }
        public string Error { get; set; }
    }
}
