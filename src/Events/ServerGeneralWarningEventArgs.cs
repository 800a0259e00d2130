/*
 * Payload pairing a server with an ErrorTypes kind and a message; unlike the error payload it has
 * no exit code.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class ServerGeneralWarningEventArgs
    {
        public IServer Server { get; set; }
        public ErrorTypes Kind { get; set; }
        public string Message { get; set; }
    }
}
