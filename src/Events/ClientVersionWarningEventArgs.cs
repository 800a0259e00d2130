/*
 * Settable payload holding a server plus a title and warning text for display.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class ClientVersionWarningEventArgs
    {
        public IServer Server { get; set; }
        public string Title { get; set; }
        public string Warning { get; set; }
    }
}
