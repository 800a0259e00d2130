/*
 * Lists webcam and microphone entries as IRtavDeviceInfo, exposes fixed entries for all, default
 * and none-installed devices, and holds the settable preferred webcam and microphone.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IRtavService
    {
        IList<IRtavDeviceInfo> WebcamList { get; }
        IList<IRtavDeviceInfo> MicrophoneList { get; }
        IRtavDeviceInfo PreferredWebcam { get; set; }
        IRtavDeviceInfo AllMicrophoneDevice { get; }
        IRtavDeviceInfo DefaultMicrophoneDevice { get; }
        IRtavDeviceInfo NoInstalledWebcamDevice { get; }
        IRtavDeviceInfo NoInstalledMicrophoneDevice { get; }
        IRtavDeviceInfo PreferredMicrophone { get; set; }
    }
}
