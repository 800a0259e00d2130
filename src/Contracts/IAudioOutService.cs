/*
 * Lists the audio output devices, including a default entry and an all-devices entry. It also
 * holds the preferred list and the selection option in force.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IAudioOutService
    {
        IList<IAudioOutDeviceInfo> DeviceList { get; }
        IAudioOutDeviceInfo DefaultDevice { get; }
        IAudioOutDeviceInfo AllDevice { get; }
        IList<IAudioOutDeviceInfo> PreferredDeviceList { get; set; }
        AudioOutDeviceSelectOption DeviceSelectOption { get; set; }
    }
}
