/*
 * One audio output device, given as a GUID string and a description.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IAudioOutDeviceInfo
    {
        string Guid { get; }
        string Description { get; }
    }
}
