/*
 * Administrator policy values grouped by area: sign-in, launch, devices, window behaviour, input
 * and codecs, security, engine and network, logging and RDP. Every member is get-only, and the one
 * method, IsFeatureDisabled, takes a Features value. Values are bool?, int?, strings, nullable
 * enums and string sequences. IPreference.CalculateAppReconnectBehavior and GetProtocolCertMode
 * take this interface and let a set policy win over the other sources.
 */
using System.Drawing;
using Microsoft.Extensions.Logging;

namespace EvteTo.Horizon.Client.Contracts.Preferences
{
    /// <summary>
    /// Administrator policies. A null value means the policy is not set.
    /// </summary>
    public interface IGroupPolicies
    {
        /// <summary>
        /// Features has five members, so only those five can be asked about.
        /// </summary>
        bool IsFeatureDisabled(Features feature);

        // Servers and sign-in
        string DefaultServer { get; }
        string ServerURL { get; }
        string DesktopName { get; }
        string DomainName { get; }
        string ClientMachinePrincipal { get; }
        /// <summary>
        /// A bool? policy has three states: true, false, or null when not set.
        /// </summary>
        bool? UnauthenticatedAccessEnabled { get; }
        bool? AllowFallBackToNTLM { get; }
        /// <summary>
        /// A null sequence (not set) is distinct from an empty one.
        /// </summary>
        IEnumerable<string> ServersAlwaysUseNTLM { get; }
        bool? RecursiveUnlockEnabled { get; }
        bool? ListSmartCardCertsOnly { get; }
        bool? EnableSmartCardSSO { get; }
        bool? DontDisplayLastUserName { get; }
        bool? DisableClientIdleTimeOutMessage { get; }
        bool? AllowPluginUpdate { get; }
        AllSessionsDisconnectedBehavior? AllSessionsDisconnectedBehavior { get; }
        /// <summary>
        /// Wins over the launch parameter and the user's setting in
        /// IPreference.CalculateAppReconnectBehavior.
        /// </summary>
        ApplicationReconnectBehavior? AppReconnectBehavior { get; }

        // Launch
        bool? SingleAutoConnect { get; }
        bool? HideClientAfterLaunchSession { get; }
        /// <summary>
        /// Nullable here, while ISessionPreference.DesktopLayout is not.
        /// </summary>
        DesktopLayout? DesktopLayout { get; }
        /// <summary>
        /// A System.Drawing Size, carrying both width and height.
        /// </summary>
        Size? LockedScreenSize { get; }
        bool? AllowResolutionDpiSync { get; }

        // Devices and sharing
        bool? UsbRedirInstalled { get; }
        bool? UsbVirtualChannelEnabled { get; }
        bool? AutoConnectUsbOnStartup { get; }
        bool? AutoConnectUsbOnInsert { get; }
        bool? DisableSharing { get; }
        bool? DisableFileRedirection { get; }

        // Window behaviour
        bool? EnableDamageOverlays { get; }
        bool? EnableMoveDrivenHostDrag { get; }
        bool? EnableTitlebarHostDrag { get; }
        bool? EnableOptimizedWindowResize { get; }
        bool? EnableNotificationAreaRedirection { get; }
        bool? EnableAeroPeek { get; }
        bool? ForceFloatingLanguageBarOff { get; }
        bool? GHIMessagesOverMKSControl { get; }
        bool? AlwaysRespectTopMostWindowStyle { get; }
        bool? RefreshDesktopIcons { get; }
        bool? AllowConvertNormalWindowToMenu { get; }
        bool? EnableHighQualityTaskbarIcons { get; }
        bool? ForceUnityPaused { get; }
        int? ForceUnityTimeout { get; }

        // Input and codecs
        bool? EventBasedScrollingEnabled { get; }
        bool? EnableSoftKeypad { get; }
        bool? EnableWindowOptimizations { get; }
        int? MouseMoveMaxLatencyMsec { get; }
        bool? AllowSplitMKSWindow { get; }
        /// <summary>
        /// These match IPreference's BlastAllow flags, which are plain bools while these are
        /// nullable.
        /// </summary>
        bool? AllowClientBlastCodec { get; }
        bool? AllowClientH264 { get; }
        bool? AllowClientH264YUV444 { get; }
        bool? AllowClientHEVC { get; }
        bool? AllowClientHEVCYUV444 { get; }
        bool? AllowClientHDR { get; }
        bool? AllowClientAV1 { get; }
        int? DecodeCapsProbingMode { get; }
        int? DecoderImageCacheSize { get; }
        bool? BlastConnectThroughProxy { get; }
        int? BlastCloseTimeoutMsec { get; }
        bool? CanDisableAVBuffering { get; }

        // Security
        bool? IgnoreRevocation { get; }
        bool? StrictCertRevocationCheck { get; }
        bool? EnableFIPSMode { get; }
        /// <summary>
        /// Each list is one string, not a sequence; this contract gives no format.
        /// </summary>
        string SSLCipherList { get; }
        string SSLSignatureAlgorithms { get; }
        string SSLSupportedGroups { get; }
        /// <summary>
        /// Nullable here but non-null in IPreference.
        /// </summary>
        CertificateVerifyMode? CertificateVerification { get; }
        /// <summary>
        /// Wins over the user's setting in IPreference.GetProtocolCertMode.
        /// </summary>
        ProtocolCertMode? ProtocolCertMode { get; }
        IEnumerable<string> ServersTrustedForDelegation { get; }
        IEnumerable<string> DeniedMacAddressList { get; }

        // Engine and network
        int? GlobalMaxDumpCount { get; }
        string GlobalDumpType { get; }
        int? BENITServerConnectionMode { get; }
        int? BENITTcpConnectCount { get; }
        int? BENITUdpSendCount { get; }
        string TunnelProxyBypassList { get; }
        int? ProxyFailoverPingTimeoutSec { get; }
        int? IpProtocolUsage { get; }
        bool? AllowDataSharing { get; }
        bool? ClientInfoSkipMachineDN { get; }
        string VirtualChannelDLLs { get; }
        bool? NoTSCAddins { get; }
        bool? LoginScreenLongevityEnabled { get; }
        bool? RunCodeAsSystem { get; }

        // Logging
        bool VerbeAll { get; }
        /// <summary>
        /// The LogLevel type comes from Microsoft.Extensions.Logging.
        /// </summary>
        LogLevel LogLevel { get; }
        int? MaxDebugLogs { get; }

        // RDP
        int? RdpColorDepth { get; }
        int? RdpAudioRedirectionMode { get; }
        int? RdpKeyboardHookMode { get; }
        int? RdpBitmapCacheSize { get; }
        int? RdpBitmapVirtualCacheSize { get; }
        int? RdpBitmapVirtualCache16BppSize { get; }
        int? RdpBitmapVirtualCache24BppSize { get; }
        int? RdpBitmapVirtualCache32BppSize { get; }
        bool? RdpDisableWallpaper { get; }
        bool? RdpDisableFullWindowDrag { get; }
        bool? RdpDisableMenuAnimations { get; }
        bool? RdpDisableTheming { get; }
        bool? RdpEnableEnhancedGraphics { get; }
        bool? RdpDisableCursorShadow { get; }
        bool? RdpCachePersistenceActive { get; }
        bool? RdpEnableAutoReconnect { get; }
        bool? RdpRedirectAudioCapture { get; }
        bool? RdpEnableCredSspSupport { get; }
        bool? RdpRedirectDrives { get; }
        bool? RdpAudioRedirectionEnable { get; }
        bool? RdpRedirectPrinters { get; }
        bool? RdpRedirectPorts { get; }
        bool? RdpRedirectSmartCards { get; }
        bool? RdpRedirectClipboard { get; }
        bool? RdpEnableCompression { get; }
        bool? RdpShadowBitmap { get; }
        bool? RdpRedirectPlugAndPlayDevices { get; }
        bool? RdpFontSmoothing { get; }
        bool? RdpDesktopComposition { get; }
    }
}
