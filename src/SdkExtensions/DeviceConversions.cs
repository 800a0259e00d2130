/*
 * Maps device-related enums member by member between the SDK and the client. USB and drive states
 * only come in from the SDK, while audio-out selection and microphone options have a conversion in
 * each direction. Each such pair is an exact inverse over its members, so a round trip returns the
 * starting value.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.SdkExtensions
{
    /// <summary>
    /// USB, drive, audio-out and microphone conversions. Values outside an enum's members throw.
    /// </summary>
    public static class DeviceConversions
    {
        /// <summary>
        /// Two-state mapping; an out-of-range value throws ArgumentOutOfRangeException with the
        /// value attached, rather than defaulting to Disconnected.
        /// </summary>
        public static UsbDeviceState ToUsbDeviceState(this HorizonUsbDeviceState state) => state switch
        {
            HorizonUsbDeviceState.Disconnected => UsbDeviceState.Disconnected,
            HorizonUsbDeviceState.Connected => UsbDeviceState.Connected,
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
        };

        /// <summary>
        /// Mapped as strictly as the device state; unlike CertificateConversions, this class has no
        /// Unknown fallback.
        /// </summary>
        public static UsbSessionState ToUsbSessionState(this HorizonUsbSessionState state) => state switch
        {
            HorizonUsbSessionState.Unavailable => UsbSessionState.Unavailable,
            HorizonUsbSessionState.Available => UsbSessionState.Available,
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
        };

        /// <summary>
        /// Drive state follows the USB pattern exactly, so any unmapped SDK value surfaces as an
        /// exception.
        /// </summary>
        public static StorageDriveState ToStorageDriveState(this HorizonStorageDriveState state) => state switch
        {
            HorizonStorageDriveState.Disconnected => StorageDriveState.Disconnected,
            HorizonStorageDriveState.Connected => StorageDriveState.Connected,
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
        };

        /// <summary>
        /// Two members map one to one; for example, HorizonStorageDriveSessionState.Available
        /// yields StorageDriveSessionState.Available.
        /// </summary>
        public static StorageDriveSessionState ToStorageDriveSessionState(this HorizonStorageDriveSessionState state) =>
            state switch
            {
                HorizonStorageDriveSessionState.Unavailable => StorageDriveSessionState.Unavailable,
                HorizonStorageDriveSessionState.Available => StorageDriveSessionState.Available,
                _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
            };

        /// <summary>
        /// Inbound half of the audio-out pair; the three members match by name.
        /// </summary>
        public static AudioOutDeviceSelectOption ToAudioOutDeviceSelectOption(this HorizonAudioOutDeviceSelectOption option) =>
            option switch
            {
                HorizonAudioOutDeviceSelectOption.Default => AudioOutDeviceSelectOption.Default,
                HorizonAudioOutDeviceSelectOption.All => AudioOutDeviceSelectOption.All,
                HorizonAudioOutDeviceSelectOption.Preferred => AudioOutDeviceSelectOption.Preferred,
                _ => throw new ArgumentOutOfRangeException(nameof(option), option, null)
            };

        /// <summary>
        /// Outbound half; ToSdkAudioOutDeviceSelectOption(ToAudioOutDeviceSelectOption(x)) equals x
        /// for Default, All and Preferred.
        /// </summary>
        public static HorizonAudioOutDeviceSelectOption ToSdkAudioOutDeviceSelectOption(this AudioOutDeviceSelectOption option) =>
            option switch
            {
                AudioOutDeviceSelectOption.Default => HorizonAudioOutDeviceSelectOption.Default,
                AudioOutDeviceSelectOption.All => HorizonAudioOutDeviceSelectOption.All,
                AudioOutDeviceSelectOption.Preferred => HorizonAudioOutDeviceSelectOption.Preferred,
                _ => throw new ArgumentOutOfRangeException(nameof(option), option, null)
            };

        /// <summary>
        /// Inbound microphone option; members are matched by name, not by numeric value.
        /// </summary>
        public static RtavMicrophoneOption ToMicrophoneDeviceOption(this HorizonRtavMicrophoneOption option) => option switch
        {
            HorizonRtavMicrophoneOption.All => RtavMicrophoneOption.All,
            HorizonRtavMicrophoneOption.Default => RtavMicrophoneOption.Default,
            HorizonRtavMicrophoneOption.Specific => RtavMicrophoneOption.Specific,
            _ => throw new ArgumentOutOfRangeException(nameof(option), option, null)
        };

        /// <summary>
        /// Outbound microphone option; for example, RtavDeviceInfo's default Specific becomes
        /// HorizonRtavMicrophoneOption.Specific, and placeholder devices that carry All or Default
        /// map to the SDK members of the same names.
        /// </summary>
        public static HorizonRtavMicrophoneOption ToSdkMicrophoneDeviceOption(this RtavMicrophoneOption option) => option switch
        {
            RtavMicrophoneOption.All => HorizonRtavMicrophoneOption.All,
            RtavMicrophoneOption.Default => HorizonRtavMicrophoneOption.Default,
            RtavMicrophoneOption.Specific => HorizonRtavMicrophoneOption.Specific,
            _ => throw new ArgumentOutOfRangeException(nameof(option), option, null)
        };
    }
}
