// Stand-in for the remote-session window: a window object bound to its session that draws nothing.
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Desktop
{
    public class RemoteWindowFactory : IRemoteWindowFactory
    {
        public IRemoteWindow CreateRemoteWindow(ISession session, IHorizonSession horizonSession) =>
            new RemoteWindow(session, horizonSession);

        public sealed record RemoteWindow(ISession Session, IHorizonSession HorizonSession) : IRemoteWindow;
    }
}
