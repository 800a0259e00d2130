/*
 * Settable payload pairing a server with an error message string.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class PrelaunchFailedEventArgs
    {
        public IServer Server { get; set; }
        public string ErrorMessage { get; set; }
    }
}
