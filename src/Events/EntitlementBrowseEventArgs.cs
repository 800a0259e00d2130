/*
 * Payload naming an entitlement by its name, not its id, alongside the server that holds it.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class EntitlementBrowseEventArgs
    {
        public IServer Server { get; set; }

        /// <summary>
        /// The entitlement's name.
        /// </summary>
        public string Entitlement { get; set; }
    }
}
