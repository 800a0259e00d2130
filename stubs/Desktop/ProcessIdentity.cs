// Stand-in for the process identity the desktop shows for the client: it keeps the connection info it was given.
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Desktop
{
    public class ProcessIdentity : IProcessIdentity
    {
        public IServerConnection ServerConnection { get; private set; }

        public void SetServerConnectionInfo(IServer server) => ServerConnection = server?.ServerConnection;

        public void Stop() => ServerConnection = null;
    }
}
