/*
 * Receives the connected server through SetServerConnectionInfo and exposes Stop.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IProcessIdentity
    {
        void SetServerConnectionInfo(IServer server);
        void Stop();
    }
}
