/*
 * Payload pairing a server with the IInstallationInfo of one installed file.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class FileInstallDoneEventArgs
    {
        public IServer Server { get; set; }
        public IInstallationInfo Info { get; set; }
    }
}
