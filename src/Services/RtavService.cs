/*
 * Exposes Rtav webcam and microphone choices, translating between SDK device records and
 * RtavDeviceInfo objects. Device lists and preferred devices are read from HorizonClient.Current()
 * on every access and are not cached. Four sentinel entries, built once from localized text, stand
 * for all microphones, the default microphone and the two no-device-installed cases. The preferred
 * microphone is stored in the SDK as a device plus an option, and the getter falls back to a
 * sentinel when only the option is set.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Localization;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;

namespace EvteTo.Horizon.Client.Models.Services;

public class RtavService : IRtavService
{
    private IStringLocalizer localizer;

    /// <summary>
    /// A new list is built on each read, so changing it has no effect on the SDK.
    /// </summary>
    public IList<IRtavDeviceInfo> WebcamList
    {
        get
        {
            var webcamList = new List<IRtavDeviceInfo>();
            foreach (var webcam in HorizonClient.Current().RtavWebcamList)
            {
                webcamList.Add(new RtavDeviceInfo(webcam));
            }

            return webcamList;
        }
    }

    public IList<IRtavDeviceInfo> MicrophoneList
    {
        get
        {
            var micList = new List<IRtavDeviceInfo>();
            foreach (var mic in HorizonClient.Current().RtavMicrophoneList)
            {
                micList.Add(new RtavDeviceInfo(mic));
            }

            return micList;
        }
    }

    public IRtavDeviceInfo? PreferredWebcam
    {
        get
        {
            var device = HorizonClient.Current().RtavPreferredWebcam;
            // A missing SDK device maps to null, not to a sentinel entry.
            return device is null ? null : new RtavDeviceInfo(device);
        }

        set
        {
            // Null clears the preferred webcam; otherwise a new SDK record is built from the
            // value's Id and Name.
            if (value is null)
            {
                HorizonClient.Current().RtavPreferredWebcam = null;
            }
            else
            {
                HorizonClient.Current().RtavPreferredWebcam =
                    HorizonClient.Current().CreateHorizonRtavDeviceInfo(value.Id!, value.Name!);
            }
        }
    }

    /// <summary>
    /// The sentinels are created once in the constructor, so every read returns the same instances.
    /// </summary>
    private readonly IRtavDeviceInfo allMicrophone;
    public IRtavDeviceInfo AllMicrophoneDevice => allMicrophone;

    private readonly IRtavDeviceInfo defaultMicrophone;
    public IRtavDeviceInfo DefaultMicrophoneDevice => defaultMicrophone;

    private readonly IRtavDeviceInfo noInstalledWebcam;
    public IRtavDeviceInfo NoInstalledWebcamDevice => noInstalledWebcam;

    private readonly IRtavDeviceInfo noInstalledMicrophone;
    public IRtavDeviceInfo NoInstalledMicrophoneDevice => noInstalledMicrophone;

    public IRtavDeviceInfo? PreferredMicrophone
    {
        get
        {
            var device = HorizonClient.Current().RtavPreferredMicrophone;
            // Without an SDK device, the microphone option decides the result: All and Default map
            // to their sentinel entries, and any other option gives null. For example, no device
            // with the option Default returns DefaultMicrophoneDevice.
            if (device is null)
            {
                var microphoneOption = HorizonClient.Current().RtavMicrophoneOption.ToMicrophoneDeviceOption();
                return microphoneOption switch
                       {
                           RtavMicrophoneOption.All => AllMicrophoneDevice,
                           RtavMicrophoneOption.Default => DefaultMicrophoneDevice,
                           _ => null
                       };
            }

            return new RtavDeviceInfo(device);
        }

        set
        {
            // Null clears the device and resets the option to All, so a later read through the
            // getter yields AllMicrophoneDevice.
            if (value is null)
            {
                HorizonClient.Current().RtavPreferredMicrophone = null;
                HorizonClient.Current().RtavMicrophoneOption = RtavMicrophoneOption.All.ToSdkMicrophoneDeviceOption();
            }
            else
            {
                // The device and the option are written together, and the option comes from the
                // value itself.
                HorizonClient.Current().RtavPreferredMicrophone =
                    HorizonClient.Current().CreateHorizonRtavDeviceInfo(value.Id!, value.Name!);
                HorizonClient.Current().RtavMicrophoneOption = value.MicrophoneOption.ToSdkMicrophoneDeviceOption();
            }
        }
    }

    /// <summary>
    /// Builds the sentinel entries with a null Id. The two not-installed names fill the shared
    /// format string with the localized word for microphone or webcam.
    /// </summary>
    public RtavService(IStringLocalizer localizer)
    {
        this.localizer = localizer;
        allMicrophone = new RtavDeviceInfo(
            null,
            localizer["AudioOutDeviceAll.Text"],
            RtavMicrophoneOption.All);

        defaultMicrophone = new RtavDeviceInfo(
            null,
            localizer["AudioOutDeviceDefault.Text"],
            RtavMicrophoneOption.Default);

        noInstalledMicrophone = new RtavDeviceInfo(
            null,
            string.Format(localizer["RtavNoInstalledDevice.Format"], localizer["RtavMicrophoneStr.Text"]));

        noInstalledWebcam = new RtavDeviceInfo(
            null,
            string.Format(localizer["RtavNoInstalledDevice.Format"], localizer["RtavWebcamStr.Text"]));
    }
}
