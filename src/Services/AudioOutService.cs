/*
 * Exposes the client's audio-output settings through IAudioOutService by reading and writing the
 * SDK object returned by HorizonClient.Current() on every access, so each result reflects the SDK
 * at that moment. Reads wrap each SDK device in an AudioOutDeviceInfo, and writes turn model
 * devices back into SDK objects through the same client. Apart from the localizer, which supplies
 * display names for the two fixed pseudo-devices, the service keeps no state of its own.
 */
using Microsoft.Extensions.Localization;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;

namespace EvteTo.Horizon.Client.Models.Services;

/// <summary>
/// Wrapper service interface to access the audio out.
/// </summary>
public class AudioOutService : IAudioOutService
{
    private IStringLocalizer localizer;

    /// <summary>
    /// Get the device list.
    /// </summary>
    public IList<IAudioOutDeviceInfo> DeviceList
    {
        get
        {
            // A new list is built on every get, so adding to or removing from the returned list
            // does not change the SDK's device list.
            List<IAudioOutDeviceInfo> outputDevices = [];

            var sdkOutputDevices = HorizonClient.Current().AudioOutDeviceList;
            foreach (var device in sdkOutputDevices)
            {
                outputDevices.Add(new AudioOutDeviceInfo(device.Guid, device.Description));
            }

            return outputDevices;
        }
    }

    /// <summary>
    /// Get default device.
    /// </summary>
    public IAudioOutDeviceInfo DefaultDevice
    {
        // The Guid is a fixed marker string rather than a real device id. Only the description is
        // localized, from the "AudioOutDeviceDefault.Text" resource key.
        get { return new AudioOutDeviceInfo("@@DefaultDevice@@", this.localizer["AudioOutDeviceDefault.Text"]); }
    }

    /// <summary>
    /// Get all device.
    /// </summary>
    public IAudioOutDeviceInfo AllDevice
    {
        get { return new AudioOutDeviceInfo("@@AllDevice@@", this.localizer["AudioOutDeviceAll.Text"]); }
    }

    /// <summary>
    /// Get/Set the device list.
    /// </summary>
    public IList<IAudioOutDeviceInfo> PreferredDeviceList
    {
        get
        {
            List<IAudioOutDeviceInfo> outputDevices = [];

            var sdkOutputDevices = HorizonClient.Current().AudioOutPreferredDeviceList;
            foreach (var device in sdkOutputDevices)
            {
                outputDevices.Add(new AudioOutDeviceInfo(device));
            }

            return outputDevices;
        }
        set
        {
            // A null value is not passed on: the SDK receives an empty list, which clears the
            // preferred devices.
            List<IHorizonAudioOutDeviceInfo> sdkValues = [];
            if (value != null)
            {
                foreach (var v in value)
                {
                    // Only the Guid and Description of each model device are carried over into the
                    // new SDK object.
                    sdkValues.Add(HorizonClient.Current().CreateHorizonAudioOutDeviceInfo(v.Guid, v.Description));
                }
            }
            HorizonClient.Current().AudioOutPreferredDeviceList = sdkValues;
        }
    }

    /// <summary>
    /// Get selection option.
    /// </summary>
    public AudioOutDeviceSelectOption DeviceSelectOption
    {
        get
        {
            // The SDK enum is converted to the model enum by an extension method, and the setter
            // converts it back the same way.
            return HorizonClient.Current().AudioOutDeviceSelectOption.ToAudioOutDeviceSelectOption();
        }
        set
        {
            HorizonClient.Current().AudioOutDeviceSelectOption = value.ToSdkAudioOutDeviceSelectOption();
        }
    }

    public AudioOutService(IStringLocalizer localizer)
    {
        this.localizer = localizer;
    }
}
