/*
 * Payload pairing a server with the IEntitlement object being launched, not its id.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class SessionLaunchingEventArgs
    {
        public IServer Server { get; set; }
        public IEntitlement Entitlement { get; set; }
    }
}
