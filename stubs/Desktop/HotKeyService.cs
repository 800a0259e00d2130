// Stand-in for the Windows desktop's global hot keys: it only records the sessions it registered.
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Desktop
{
    public class HotKeyService : IHotKeyService
    {
        public List<ISession> RegisteredSessions { get; } = new List<ISession>();

        public void RegisterDesktopHotKeys(ISession session) => RegisteredSessions.Add(session);
    }
}
