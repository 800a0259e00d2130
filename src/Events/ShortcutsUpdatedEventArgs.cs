/*
 * The emitter ignores a payload from another server or with IsInstalled false.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class ShortcutsUpdatedEventArgs
    {
        public IServer Server { get; set; }
        public bool IsInstalled { get; set; }
    }
}
