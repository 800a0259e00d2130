/*
 * Holds a flat set of administrator policy values grouped by area, most of them nullable so that
 * an unset policy can be told apart from false or zero. Preference merges two of them,
 * AppReconnectBehavior and ProtocolCertMode, with the null-coalescing operator, so a value set
 * here wins over the user's own. DisabledFeatures starts empty and LogLevel starts at Information;
 * VerbeAll and LogLevel are not nullable, so they always carry a value. Nothing here validates
 * ranges, units or formats.
 */
using System.Drawing;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Preferences
{
    /// <summary>
    /// Administrator policies, kept in memory; a null policy is not set.
    /// </summary>
    public class GroupPolicies : IGroupPolicies
    {
        /// <summary>
        /// The setter allows the whole set to be replaced, even with null; a HashSet keeps each
        /// feature once, so adding a feature twice has no extra effect.
        /// </summary>
        public HashSet<Features> DisabledFeatures { get; set; } = new();

        /// <summary>
        /// Returns false both when the feature is absent and when DisabledFeatures has been set to
        /// null, because a null result compared with true is false; for example, a set that holds
        /// one feature reports true only for that feature.
        /// </summary>
        public bool IsFeatureDisabled(Features feature) => DisabledFeatures?.Contains(feature) == true;

        // Servers and sign-in
        public string DefaultServer { get; set; }
        public string ServerURL { get; set; }
        public string DesktopName { get; set; }
        public string DomainName { get; set; }
        public string ClientMachinePrincipal { get; set; }
        public bool? UnauthenticatedAccessEnabled { get; set; }
        public bool? AllowFallBackToNTLM { get; set; }
        /// <summary>
        /// List-valued policies start as null rather than empty: null means not set, while an empty
        /// sequence means set with no entries.
        /// </summary>
        public IEnumerable<string> ServersAlwaysUseNTLM { get; set; }
        public bool? RecursiveUnlockEnabled { get; set; }
        public bool? ListSmartCardCertsOnly { get; set; }
        public bool? EnableSmartCardSSO { get; set; }
        public bool? DontDisplayLastUserName { get; set; }
        public bool? DisableClientIdleTimeOutMessage { get; set; }
        public bool? AllowPluginUpdate { get; set; }
        /// <summary>
        /// Enum policies are nullable so that the enum's zero member is not mistaken for a value an
        /// administrator chose.
        /// </summary>
        public AllSessionsDisconnectedBehavior? AllSessionsDisconnectedBehavior { get; set; }
        /// <summary>
        /// Preference.CalculateAppReconnectBehavior reads this first, so when it is set it
        /// overrides both the parametric behavior and the user's own.
        /// </summary>
        public ApplicationReconnectBehavior? AppReconnectBehavior { get; set; }

        // Launch
        public bool? SingleAutoConnect { get; set; }
        /// <summary>
        /// Preference has a non-nullable setting with the same name; this nullable form lets a set
        /// policy be told apart from the user's value.
        /// </summary>
        public bool? HideClientAfterLaunchSession { get; set; }
        public DesktopLayout? DesktopLayout { get; set; }
        /// <summary>
        /// Null means no locked size; the width and height are not checked to be positive.
        /// </summary>
        public Size? LockedScreenSize { get; set; }
        public bool? AllowResolutionDpiSync { get; set; }

        // Devices and sharing
        public bool? UsbRedirInstalled { get; set; }
        public bool? UsbVirtualChannelEnabled { get; set; }
        public bool? AutoConnectUsbOnStartup { get; set; }
        public bool? AutoConnectUsbOnInsert { get; set; }
        public bool? DisableSharing { get; set; }
        public bool? DisableFileRedirection { get; set; }

        // Window behaviour
        public bool? EnableDamageOverlays { get; set; }
        public bool? EnableMoveDrivenHostDrag { get; set; }
        public bool? EnableTitlebarHostDrag { get; set; }
        public bool? EnableOptimizedWindowResize { get; set; }
        public bool? EnableNotificationAreaRedirection { get; set; }
        public bool? EnableAeroPeek { get; set; }
        public bool? ForceFloatingLanguageBarOff { get; set; }
        public bool? GHIMessagesOverMKSControl { get; set; }
        public bool? AlwaysRespectTopMostWindowStyle { get; set; }
        public bool? RefreshDesktopIcons { get; set; }
        public bool? AllowConvertNormalWindowToMenu { get; set; }
        public bool? EnableHighQualityTaskbarIcons { get; set; }
        public bool? ForceUnityPaused { get; set; }
        /// <summary>
        /// Integer policies are stored as given; zero or negative values are not rejected here.
        /// </summary>
        public int? ForceUnityTimeout { get; set; }

        // Input and codecs
        public bool? EventBasedScrollingEnabled { get; set; }
        public bool? EnableSoftKeypad { get; set; }
        public bool? EnableWindowOptimizations { get; set; }
        public int? MouseMoveMaxLatencyMsec { get; set; }
        public bool? AllowSplitMKSWindow { get; set; }
        public bool? AllowClientBlastCodec { get; set; }
        public bool? AllowClientH264 { get; set; }
        public bool? AllowClientH264YUV444 { get; set; }
        public bool? AllowClientHEVC { get; set; }
        public bool? AllowClientHEVCYUV444 { get; set; }
        public bool? AllowClientHDR { get; set; }
        public bool? AllowClientAV1 { get; set; }
        /// <summary>
        /// Numeric modes and sizes are plain integers to this class, and their meaning and valid
        /// range belong to the code that reads them.
        /// </summary>
        public int? DecodeCapsProbingMode { get; set; }
        public int? DecoderImageCacheSize { get; set; }
        public bool? BlastConnectThroughProxy { get; set; }
        public int? BlastCloseTimeoutMsec { get; set; }
        /// <summary>
        /// Set by default: the client service reads it without a null check.
        /// </summary>
        public bool? CanDisableAVBuffering { get; set; } = false;

        // Security
        public bool? IgnoreRevocation { get; set; }
        public bool? StrictCertRevocationCheck { get; set; }
        public bool? EnableFIPSMode { get; set; }
        /// <summary>
        /// Cipher, signature and group lists are kept as single unparsed strings; null means not
        /// set, and an empty string still counts as a set value.
        /// </summary>
        public string SSLCipherList { get; set; }
        public string SSLSignatureAlgorithms { get; set; }
        public string SSLSupportedGroups { get; set; }
        public CertificateVerifyMode? CertificateVerification { get; set; }
        /// <summary>
        /// Preference.GetProtocolCertMode returns this when it is set and otherwise falls back to
        /// the user's ProtocolCertMode, which defaults to Disabled.
        /// </summary>
        public ProtocolCertMode? ProtocolCertMode { get; set; }
        /// <summary>
        /// Server names and MAC addresses are plain strings; no normalization or case folding is
        /// applied here.
        /// </summary>
        public IEnumerable<string> ServersTrustedForDelegation { get; set; }
        public IEnumerable<string> DeniedMacAddressList { get; set; }

        // Engine and network
        public int? GlobalMaxDumpCount { get; set; }
        public string GlobalDumpType { get; set; }
        public int? BENITServerConnectionMode { get; set; }
        public int? BENITTcpConnectCount { get; set; }
        public int? BENITUdpSendCount { get; set; }
        public string TunnelProxyBypassList { get; set; }
        public int? ProxyFailoverPingTimeoutSec { get; set; }
        public int? IpProtocolUsage { get; set; }
        public bool? AllowDataSharing { get; set; }
        public bool? ClientInfoSkipMachineDN { get; set; }
        public string VirtualChannelDLLs { get; set; }
        public bool? NoTSCAddins { get; set; }
        public bool? LoginScreenLongevityEnabled { get; set; }
        public bool? RunCodeAsSystem { get; set; }

        // Logging
        public bool VerbeAll { get; set; }
        /// <summary>
        /// Not nullable, like VerbeAll, so the logging level always has a value, Information unless
        /// it is changed.
        /// </summary>
        public LogLevel LogLevel { get; set; } = LogLevel.Information;
        public int? MaxDebugLogs { get; set; }

        // RDP
        public int? RdpColorDepth { get; set; }
        /// <summary>
        /// RDP numeric settings are raw integers; no enum or range is enforced, so any int is
        /// accepted.
        /// </summary>
        public int? RdpAudioRedirectionMode { get; set; }
        public int? RdpKeyboardHookMode { get; set; }
        public int? RdpBitmapCacheSize { get; set; }
        public int? RdpBitmapVirtualCacheSize { get; set; }
        public int? RdpBitmapVirtualCache16BppSize { get; set; }
        public int? RdpBitmapVirtualCache24BppSize { get; set; }
        public int? RdpBitmapVirtualCache32BppSize { get; set; }
        public bool? RdpDisableWallpaper { get; set; }
        public bool? RdpDisableFullWindowDrag { get; set; }
        public bool? RdpDisableMenuAnimations { get; set; }
        public bool? RdpDisableTheming { get; set; }
        public bool? RdpEnableEnhancedGraphics { get; set; }
        public bool? RdpDisableCursorShadow { get; set; }
        public bool? RdpCachePersistenceActive { get; set; }
        public bool? RdpEnableAutoReconnect { get; set; }
        public bool? RdpRedirectAudioCapture { get; set; }
        public bool? RdpEnableCredSspSupport { get; set; }
        public bool? RdpRedirectDrives { get; set; }
        public bool? RdpAudioRedirectionEnable { get; set; }
        public bool? RdpRedirectPrinters { get; set; }
        public bool? RdpRedirectPorts { get; set; }
        public bool? RdpRedirectSmartCards { get; set; }
        public bool? RdpRedirectClipboard { get; set; }
        public bool? RdpEnableCompression { get; set; }
        public bool? RdpShadowBitmap { get; set; }
        public bool? RdpRedirectPlugAndPlayDevices { get; set; }
        public bool? RdpFontSmoothing { get; set; }
        public bool? RdpDesktopComposition { get; set; }
    }
}
