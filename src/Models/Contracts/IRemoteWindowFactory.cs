using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Contracts
{
    public interface IRemoteWindowFactory
    {
        /// <summary>
        /// Null when no window could be created.
        /// </summary>
        IRemoteWindow CreateRemoteWindow(ISession session, IHorizonSession horizonSession);
    }
}
