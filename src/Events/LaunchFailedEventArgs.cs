/*
 * Settable payload pairing a server with an error message for display.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class LaunchFailedEventArgs
    {
        public IServer Server { get; set; }
        public string ErrorMessage { get; set; }
    }
}
