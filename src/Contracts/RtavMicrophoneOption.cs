/*
 * The microphone choice in IRtavDeviceInfo: all, default, or a specific device.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum RtavMicrophoneOption
    {
        All,
        Default,
        Specific
    }
}
