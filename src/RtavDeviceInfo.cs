#nullable enable
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    /// <summary>
    /// A webcam or microphone for forwarding. Real devices are Specific; the All, Default and
    /// "no installed device" placeholders have no Id.
    /// </summary>
    public class RtavDeviceInfo : IRtavDeviceInfo
    {
        public RtavDeviceInfo(IHorizonRtavDeviceInfo device)
            : this(device.Id, device.Name)
        {
        }

        public RtavDeviceInfo(string? id, string name, RtavMicrophoneOption option = RtavMicrophoneOption.Specific)
        {
            Id = id;
            Name = name;
            MicrophoneOption = option;
        }

        public string? Id { get; }

        public string Name { get; }

        public RtavMicrophoneOption MicrophoneOption { get; }
    }
}
