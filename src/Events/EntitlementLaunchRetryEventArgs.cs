/*
 * Payload naming a server, an entitlement id and a retry timeout in seconds; the unsigned timeout
 * cannot be negative.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class EntitlementLaunchRetryEventArgs
    {
        public IServer Server { get; set; }
        public string EntitlementId { get; set; }
        public uint RetryTimeoutSeconds { get; set; }
    }
}
