/*
 * Settable payload whose only member is the server the event concerns.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class FileInstallInfoAllReadyEventArgs
    {
        public IServer Server { get; set; }
    }
}
