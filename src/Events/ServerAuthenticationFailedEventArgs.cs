/*
 * Settable payload pairing a server with the text of the authentication error.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class ServerAuthenticationFailedEventArgs
    {
        public IServer Server { get; set; }
        public string Error { get; set; }
    }
}
