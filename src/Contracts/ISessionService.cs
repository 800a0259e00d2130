/*
 * Receives session lifecycle notifications (connecting, loading, connected, and disconnected with
 * an error string) and requests to switch to or minimize a session.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface ISessionService
    {
        void SessionConnecting(ISession session);
        void SessionLoading(ISession session);
        void SessionConnected(ISession session);
        void SessionDisconnected(ISession session, string error);
        void SwitchToSession(ISession session);
        void MinimizeSession(ISession session);
    }
}
