/*
 * Payload naming a server, an entitlement id and the RemoteProtocol already in use for that
 * entitlement.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class SwitchProtocolEventArgs
    {
        public IServer Server { get; set; }
        public string EntitlementId { get; set; }
        public RemoteProtocol ExistingProtocol { get; set; }
    }
}
