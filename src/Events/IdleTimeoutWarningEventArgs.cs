/*
 * Payload pairing a server with an integer prompt time before the idle timeout.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class IdleTimeoutWarningEventArgs
    {
        public IServer Server { get; set; }
        public int PromptTimeBeforeIdleTimeout { get; set; }
    }
}
