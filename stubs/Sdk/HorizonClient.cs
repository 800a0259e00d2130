// Stand-in for the vendor's client engine SDK (the process-wide engine object): a plain stand-in, not the real thing.
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace EvteTo.Horizon.Client.SDK;

/// <summary>
/// The engine. Local device lists come from the stand-in data; every setting the client pushes
/// in is kept and can be read back.
/// </summary>
public class HorizonClient
{
    private const string LogDomain = "sdk.client";
    private static HorizonClient current;
    private readonly StandInClientInfo info;

    private HorizonClient()
    {
        var data = StandIn.DataOrEmpty;
        info = data.Client ?? new StandInClientInfo();
        PrinterList = data.Printers.Select(p => (IHorizonPrinterInfo)p).ToList();
        AudioOutDeviceList = data.AudioOutputs.Select(d => (IHorizonAudioOutDeviceInfo)d).ToList();
        RtavWebcamList = data.Webcams.Select(d => (IHorizonRtavDeviceInfo)d).ToList();
        RtavMicrophoneList = data.Microphones.Select(d => (IHorizonRtavDeviceInfo)d).ToList();
    }

    public static HorizonClient Current() => current ??= new HorizonClient();

    internal static void Reset() => current = null;

    public bool IsInitialized { get; private set; }

    public string LanguageName { get; private set; }

    /// <summary>False only when the stand-in data cannot be loaded.</summary>
    public bool Init(string languageName)
    {
        LanguageName = languageName;
        IsInitialized = StandIn.Data != null;
        HorizonLogger.Log(LogDomain, IsInitialized ? HorizonLogLevel.Info : HorizonLogLevel.Error,
            IsInitialized ? $"Engine initialized, language {languageName}" : "Engine failed to start: no stand-in data");
        return IsInitialized;
    }

    public void Exit()
    {
        HorizonLogger.Log(LogDomain, HorizonLogLevel.Info, "Engine exiting");
        IsInitialized = false;
    }

    public IHorizonServer CreateHorizonServer(string url)
    {
        HorizonLogger.Log(LogDomain, HorizonLogLevel.Debug, $"Creating server for {url}");
        var server = new HorizonServer(url);
        StandIn.Add(server);
        return server;
    }

    public HorizonEvent<bool> PartnerAppShutDownClient { get; } = new();

    // Client information, from the data.
    public bool LaunchedByPartnerAPI => info.LaunchedByPartnerAPI;
    public string ProductVersion => info.ProductVersion;
    public string BuildNumber => info.BuildNumber;
    public string MarketVersion => info.MarketVersion;
    public string CopyrightYears => info.CopyrightYears;
    public bool HardwareSupportsHEVC => info.HardwareSupportsHEVC;
    public bool HardwareSupportsHEVCYUV444 => info.HardwareSupportsHEVCYUV444;
    public bool HardwareSupportsHEVCHDR => info.HardwareSupportsHEVCHDR;
    public bool HardwareSupportsAV1 => info.HardwareSupportsAV1;

    // Guest info, read from this machine.
    public string Domain() => IPGlobalProperties.GetIPGlobalProperties().DomainName ?? string.Empty;

    public string HostName() => Dns.GetHostName();

    public string IpAddress() =>
        GuestInterface()?.GetIPProperties().UnicastAddresses
            .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString()
        ?? IPAddress.Loopback.ToString();

    public string MacAddress()
    {
        var bytes = GuestInterface()?.GetPhysicalAddress().GetAddressBytes() ?? [];
        return string.Join(":", bytes.Select(b => b.ToString("X2")));
    }

    /// <summary>The first interface that is up, not loopback, and whose MAC address is not denied.</summary>
    private NetworkInterface GuestInterface()
    {
        var denied = (DeniedMacAddressList ?? []).Select(Normalize).ToHashSet();
        return NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
            n.OperationalStatus == OperationalStatus.Up &&
            n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
            n.GetPhysicalAddress().GetAddressBytes().Length > 0 &&
            !denied.Contains(n.GetPhysicalAddress().ToString()));

        static string Normalize(string mac) => new string(mac.Where(Uri.IsHexDigit).ToArray()).ToUpperInvariant();
    }

    // Settings the client pushes in.
    public nint HostWindowHandle { get; set; }
    public bool NoEvteToAddins { get; set; }
    public bool CodeDownloadV2Supported { get; set; }
    public bool EnableFIPSMode { get; set; }

    public bool EnableDamageOverlays { get; set; }
    public bool EnableMoveDrivenHostDrag { get; set; }
    public bool EnableTitlebarHostDrag { get; set; }
    public bool EnableOptimizedWindowResize { get; set; }
    public bool EnableNotificationAreaRedirection { get; set; }
    public bool EnableAeroPeek { get; set; }
    public bool ForceFloatingLanguageBarOff { get; set; }
    public bool GHIMessagesOverMKSControl { get; set; }
    public bool AlwaysRespectTopMostWindowStyle { get; set; }
    public bool RefreshDesktopIcons { get; set; }
    public bool AllowConvertNormalWindowToMenu { get; set; }
    public bool EnableHighQualityTaskbarIcons { get; set; }

    public bool EventBasedScrollingEnabled { get; set; }
    public bool EnableSoftKeypad { get; set; }
    public bool AllowSplitMKSWindow { get; set; }
    public bool AllowClientBlastCodec { get; set; }
    public bool AllowClientH264 { get; set; }
    public bool AllowClientH264YUV444 { get; set; }
    public bool AllowClientHEVC { get; set; }
    public bool AllowClientHEVCYUV444 { get; set; }
    public bool AllowClientHDR { get; set; }
    public bool AllowClientAV1 { get; set; }
    public bool BlastAllowProxy { get; set; }

    public bool DisableOnlineRevocationCheck { get; set; }
    public bool StrictCertRevocationCheck { get; set; }
    public bool TLSv1_1Disabled { get; set; }
    public bool TLSv1_2Disabled { get; set; }

    public bool AllowDataSharing { get; set; }
    public bool ClientInfoSkipMachineDNEnabled { get; set; }
    public bool CodeDownloadSupported { get; set; }
    public bool ComplianceCheckSupported { get; set; }
    public bool CanDisableAVBuffering { get; set; }
    public bool UsbVirtualChannelEnabled { get; set; }
    public bool NoTSCAddins { get; set; }
    public bool AllowSyncResolutionDpiToServer { get; set; }
    public bool ForceUnityPaused { get; set; }
    public bool RunCodeAsSystem { get; set; }

    public string EnableWindowOptimizations { get; set; }
    public string CipherString { get; set; }
    public string SSLSignatureAlgorithms { get; set; }
    public string SSLSupportedGroups { get; set; }
    public HorizonCertificateMode CertificateMode { get; set; }
    public HorizonProtocolCertMode ProtocolCertificateMode { get; set; }
    public int GlobalMaxDumpCount { get; set; }
    public string GlobalDumpType { get; set; }
    public int ForceUnityTimeout { get; set; }
    public string[] ServersTrustedForCreds { get; set; }
    public string[] DeniedMacAddressList { get; set; }
    public string LocalizedMessageDomain { get; set; }
    public string LocalizedMessagePath { get; set; }
    public string DesktopIcon { get; set; }
    public string Windows365DesktopIcon { get; set; }
    public string ApplicationIcon { get; set; }

    public int? MouseMoveMaxLatencyMsec { get; set; }
    public int? DecodeCapsProbingMode { get; set; }
    public int? DecoderImageCacheSize { get; set; }
    public int? BlastCloseTimeoutMsec { get; set; }
    public int? BENITServerConnectionMode { get; set; }
    public int? BENITServerTcpConnectCount { get; set; }
    public int? BENITServerUdpSendCount { get; set; }
    public string TunnelProxyBypassList { get; set; }
    public int? ProxyFailoverPingTimeoutSec { get; set; }
    public int? IpProtocolUsage { get; set; }
    public string VirtualChannelDLLs { get; set; }
    public bool? LoginScreenLongevityEnabled { get; set; }

    // Local devices: the lists start from the data; preferred devices and options are kept.
    public List<IHorizonPrinterInfo> PrinterList { get; set; }

    public IHorizonPrinterInfo CreateHorizonPrinterInfo(string name, bool isDefault, bool isSelected) =>
        new HorizonPrinterInfo { Name = name, IsDefault = isDefault, IsSelected = isSelected };

    public PrinterRedirectionOption PrinterRedirOption { get; set; }

    public IList<IHorizonAudioOutDeviceInfo> AudioOutDeviceList { get; }

    public List<IHorizonAudioOutDeviceInfo> AudioOutPreferredDeviceList { get; set; } = [];

    public IHorizonAudioOutDeviceInfo CreateHorizonAudioOutDeviceInfo(string guid, string description) =>
        new HorizonAudioOutDeviceInfo { Guid = guid, Description = description };

    public HorizonAudioOutDeviceSelectOption AudioOutDeviceSelectOption { get; set; }

    public IList<IHorizonRtavDeviceInfo> RtavWebcamList { get; }

    public IList<IHorizonRtavDeviceInfo> RtavMicrophoneList { get; }

    public IHorizonRtavDeviceInfo RtavPreferredWebcam { get; set; }

    public IHorizonRtavDeviceInfo RtavPreferredMicrophone { get; set; }

    /// <summary>An engine device needs an id: none gives no device.</summary>
    public IHorizonRtavDeviceInfo CreateHorizonRtavDeviceInfo(string id, string name) =>
        id == null ? null : new HorizonRtavDeviceInfo { Id = id, Name = name };

    public HorizonRtavMicrophoneOption RtavMicrophoneOption { get; set; }
}
