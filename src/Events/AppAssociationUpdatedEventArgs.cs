/*
 * Settable payload pairing a server with a flag for whether registration succeeded.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class AppAssociationUpdatedEventArgs
    {
        public IServer Server { get; set; }
        public bool IsRegistered { get; set; }
    }
}
