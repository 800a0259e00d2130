/*
 * A USB device identified by Vid, Pid and a long Id, with a state, bool Connect and Disconnect
 * calls, and matching events.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IUsbDevice
    {
        event EventHandler Connected;
        event EventHandler Disconnected;

        string Name { get; }
        int Vid { get; }
        int Pid { get; }
        long Id { get; }
        UsbDeviceState State { get; }

        bool Connect();
        bool Disconnect();
    }
}
