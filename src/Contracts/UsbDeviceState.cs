/*
 * Per-device state from IUsbDevice.State; Disconnected is 0.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum UsbDeviceState
    {
        Disconnected,
        Connected
    }
}
