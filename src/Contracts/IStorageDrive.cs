/*
 * A drive that carries a state, bool Connect and Disconnect calls, and Connected and Disconnected
 * events.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IStorageDrive
    {
        event EventHandler Connected;
        event EventHandler Disconnected;

        string Name { get; }
        string Description { get; }
        StorageDriveState State { get; }

        bool Connect();
        bool Disconnect();
    }
}
