/*
 * Payload holding only the server; it is a class so fields can be added later.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class FileInstallAllDoneEventArgs
    {
        public IServer Server { get; set; }
    }
}
