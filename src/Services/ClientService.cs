/*
 * Configures the process-wide Horizon SDK client from group policies and user preferences, starts
 * and stops it, and exposes read-through properties for version, guest and hardware information.
 * Initialize drives the setup: it starts SDK logging, copies policy values onto
 * HorizonClient.Current(), calls the SDK's Init, and applies icons, window feature flags and
 * add-in settings only after that Init succeeds. In the helpers, a null policy value either leaves
 * the SDK setting untouched or falls back to the matching user preference, so a policy that is set
 * takes precedence. SDK log lines are routed into Microsoft.Extensions.Logging loggers cached per
 * domain, and Uninitialize shuts the client down before the logger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;

namespace EvteTo.Horizon.Client.Models.Services;

/// <summary>
/// Apart from the per-domain logger cache and the NoEvteToAddins flag, no SDK state is kept here;
/// the other properties read or write HorizonClient.Current() directly on each access.
/// </summary>
public class ClientService : IClientService
{
    private readonly IApplication app;
    private readonly ILoggerFactory loggerFactory;
    private readonly IEventAggregator eventAggregator;
    /// <summary>
    /// Taken from app.Policies in the constructor; whether each nullable value is null decides if
    /// the matching SDK setting is overridden.
    /// </summary>
    private readonly IGroupPolicies groupPolicies;
    /// <summary>
    /// Mostly used as the fallback when the corresponding policy value is null.
    /// </summary>
    private readonly IPreference preference;
    private readonly ILogger logger;
    private readonly IStringLocalizer localizer;

    // Handle of the application's main window.
    public nint MainWindowHandle
    {
        // Write-only: the handle goes straight into the SDK and is not stored here, so there is
        // nothing to read back.
        set
        {
            HorizonClient.Current().HostWindowHandle = value;
        }
    }

    public ClientService(
        IApplication app,
        ILoggerFactory loggerFactory,
        IEventAggregator eventAggregator,
        IStringLocalizer localizer)
    {
        this.app = app;
        this.loggerFactory = loggerFactory;
        this.eventAggregator = eventAggregator;
        this.groupPolicies = app.Policies;
        this.preference = app.Preference;
        // This class's own diagnostics use the application's logger; loggerFactory is used only
        // for the SDK log domains in SetupLogger.
        this.logger = app.GetLogger<ClientService>();
        this.localizer = localizer;
    }

    /// <summary>
    /// One ILogger per SDK log domain, filled lazily by the SetupLogger callback so that each
    /// domain name always maps to the same logger instance.
    /// </summary>
    private readonly Dictionary<string, ILogger> loggers = [];

    /// <summary>
    /// Copies window and shell integration flags onto the SDK. Each flag is assigned only when its
    /// policy is non-null, so an unset policy keeps the SDK's own default. Initialize calls this
    /// only after Init has succeeded.
    /// </summary>
    private void SetCuiFeatureFlags(HorizonClient sdkClient)
    {
        if (groupPolicies.EnableDamageOverlays != null)
        {
            sdkClient.EnableDamageOverlays = (bool)groupPolicies.EnableDamageOverlays;
        }

        if (groupPolicies.EnableMoveDrivenHostDrag != null)
        {
            sdkClient.EnableMoveDrivenHostDrag = (bool)groupPolicies.EnableMoveDrivenHostDrag;
        }

        if (groupPolicies.EnableTitlebarHostDrag != null)
        {
            sdkClient.EnableTitlebarHostDrag = (bool)groupPolicies.EnableTitlebarHostDrag;
        }

        if (groupPolicies.EnableOptimizedWindowResize != null)
        {
            sdkClient.EnableOptimizedWindowResize = (bool)groupPolicies.EnableOptimizedWindowResize;
        }

        if (groupPolicies.EnableNotificationAreaRedirection != null)
        {
            sdkClient.EnableNotificationAreaRedirection =
                (bool)groupPolicies.EnableNotificationAreaRedirection;
        }

        if (groupPolicies.EnableAeroPeek != null)
        {
            sdkClient.EnableAeroPeek = (bool)groupPolicies.EnableAeroPeek;
        }

        if (groupPolicies.ForceFloatingLanguageBarOff != null)
        {
            sdkClient.ForceFloatingLanguageBarOff = (bool)groupPolicies.ForceFloatingLanguageBarOff;
        }

        if (groupPolicies.GHIMessagesOverMKSControl != null)
        {
            sdkClient.GHIMessagesOverMKSControl = (bool)groupPolicies.GHIMessagesOverMKSControl;
        }

        if (groupPolicies.AlwaysRespectTopMostWindowStyle != null)
        {
            sdkClient.AlwaysRespectTopMostWindowStyle = (bool)groupPolicies.AlwaysRespectTopMostWindowStyle;
        }

        if (groupPolicies.RefreshDesktopIcons != null)
        {
            sdkClient.RefreshDesktopIcons = (bool)groupPolicies.RefreshDesktopIcons;
        }

        if (groupPolicies.AllowConvertNormalWindowToMenu != null)
        {
            sdkClient.AllowConvertNormalWindowToMenu =
                (bool)groupPolicies.AllowConvertNormalWindowToMenu;
        }

        if (groupPolicies.EnableHighQualityTaskbarIcons != null)
        {
            sdkClient.EnableHighQualityTaskbarIcons =
                (bool)groupPolicies.EnableHighQualityTaskbarIcons;
        }
    }

    /// <summary>
    /// Applies remote display settings before Init, using three patterns: null-checked flags leave
    /// the SDK default alone, codec and proxy switches fall back to the user's preference when the
    /// policy is null, and the remaining values are copied as they are.
    /// </summary>
    private void SetRmksProperties(HorizonClient sdkClient)
    {
        if (groupPolicies.EventBasedScrollingEnabled != null)
        {
            sdkClient.EventBasedScrollingEnabled = (bool)groupPolicies.EventBasedScrollingEnabled;
        }

        if (groupPolicies.EnableSoftKeypad != null)
        {
            sdkClient.EnableSoftKeypad = (bool)groupPolicies.EnableSoftKeypad;
        }

        if (groupPolicies.EnableWindowOptimizations != null)
        {
            // The SDK takes this setting as the text TRUE or FALSE rather than as a bool.
            sdkClient.EnableWindowOptimizations = groupPolicies.EnableWindowOptimizations == true ? "TRUE" : "FALSE";
        }

        sdkClient.MouseMoveMaxLatencyMsec = groupPolicies.MouseMoveMaxLatencyMsec;

        // A null policy counts as allowed; only an explicit false turns split windows off.
        sdkClient.AllowSplitMKSWindow = groupPolicies.AllowSplitMKSWindow != false;
        // Example: a null policy with a true preference gives true, while a false policy overrides
        // a true preference.
        sdkClient.AllowClientBlastCodec = groupPolicies.AllowClientBlastCodec ?? preference.BlastAllowBlastCodec;
        sdkClient.AllowClientH264 = groupPolicies.AllowClientH264 ?? preference.BlastAllowH264;
        sdkClient.AllowClientH264YUV444 = groupPolicies.AllowClientH264YUV444 ?? preference.BlastAllowH264YUV444;
        sdkClient.AllowClientHEVC = groupPolicies.AllowClientHEVC ?? preference.BlastAllowHEVC;
        sdkClient.AllowClientHEVCYUV444 = groupPolicies.AllowClientHEVCYUV444 ?? preference.BlastAllowHEVCYUV444;
        sdkClient.AllowClientHDR = groupPolicies.AllowClientHDR ?? preference.BlastAllowHDR;
        sdkClient.AllowClientAV1 = groupPolicies.AllowClientAV1 ?? preference.BlastAllowAV1;
        sdkClient.DecodeCapsProbingMode = groupPolicies.DecodeCapsProbingMode;
        sdkClient.DecoderImageCacheSize = groupPolicies.DecoderImageCacheSize;
        sdkClient.BlastAllowProxy = groupPolicies.BlastConnectThroughProxy ?? preference.BlastThroughProxy;

        sdkClient.BlastCloseTimeoutMsec = groupPolicies.BlastCloseTimeoutMsec;
    }

    /// <summary>
    /// Sets revocation, TLS and certificate checks. It reads sdkClient.EnableFIPSMode, so it has to
    /// run after Initialize assigns that flag; the FIPS branch below then overrides what the
    /// policies chose.
    /// </summary>
    private void SetSSLProperties(HorizonClient sdkClient)
    {
        if (groupPolicies.IgnoreRevocation != null)
        {
            sdkClient.DisableOnlineRevocationCheck = (bool)groupPolicies.IgnoreRevocation;
        }

        if (groupPolicies.StrictCertRevocationCheck != null)
        {
            sdkClient.StrictCertRevocationCheck = (bool)groupPolicies.StrictCertRevocationCheck;
        }

        // TLS properties
        string? cipherList = groupPolicies.SSLCipherList;
        // When the policy cipher list parses, its TLS version switches are inverted into the SDK's
        // Disabled flags, and a non-empty cipher string replaces the SDK's own. When parsing
        // fails, none of these three settings is touched.
        if (cipherList.ParseSSLCipherList(out bool enableTLSv1_1, out bool enableTLSv1_2, out string? cipherString))
        {
            sdkClient.TLSv1_1Disabled = !enableTLSv1_1;
            sdkClient.TLSv1_2Disabled = !enableTLSv1_2;

            if (!string.IsNullOrEmpty(cipherString))
            {
                sdkClient.CipherString = cipherString;
            }
        }

        // Blank or whitespace-only values are ignored, so the SDK keeps its own list.
        if (!string.IsNullOrWhiteSpace(groupPolicies.SSLSignatureAlgorithms))
        {
            sdkClient.SSLSignatureAlgorithms = groupPolicies.SSLSignatureAlgorithms;
        }

        if (!string.IsNullOrWhiteSpace(groupPolicies.SSLSupportedGroups))
        {
            sdkClient.SSLSupportedGroups = groupPolicies.SSLSupportedGroups;
        }

        // Update ssl certificate mode for FIPS mode
        var verifycertmode = groupPolicies.CertificateVerification ?? preference.CertificateVerification;
        // FIPS mode forces TLS 1.2 on and TLS 1.1 off whatever the parsed list said. It also
        // supplies a fixed cipher string when no list was configured or the list yielded no cipher
        // string.
        if (sdkClient.EnableFIPSMode)
        {
            sdkClient.TLSv1_2Disabled = false;
            sdkClient.TLSv1_1Disabled = true;
            if (string.IsNullOrWhiteSpace(cipherList) || string.IsNullOrWhiteSpace(cipherString))
            {
                sdkClient.CipherString = "!aNULL:ECDHE+AES";
            }

            // Under FIPS, certificate checking cannot be relaxed: this replaces both the policy
            // and the preference value.
            verifycertmode = CertificateVerifyMode.RejectInsecureConnections;
        }

        sdkClient.CertificateMode = verifycertmode.ToSdkCertificateMode();
        // The trusted-server protocol certificate mode is set only when certificate verification
        // is enabled at all.
        if (verifycertmode != CertificateVerifyMode.NoVerification)
        {
            // Trusted Servers
            var certCheckMode = preference.GetProtocolCertMode(groupPolicies);
            sdkClient.ProtocolCertificateMode = certCheckMode.ToSdkProtocolCertMode();
        }
    }

    /// <summary>
    /// Starts the SDK logger. VerbeAll forces Debug and overrides LogLevel. MaxDebugLogs becomes
    /// the rotation size only when it is above 0; otherwise 0 is passed. Each SDK message arrives
    /// with a domain name, goes to a logger named after that domain, and has trailing whitespace
    /// such as a newline trimmed.
    /// </summary>
    public void SetupLogger()
    {
        var logLevel = groupPolicies.VerbeAll ? HorizonLogLevel.Debug : groupPolicies.LogLevel.ToSdkLogLevel();
        var rotationSize = groupPolicies.MaxDebugLogs > 0 ? (int)groupPolicies.MaxDebugLogs : 0;
        HorizonLogger.Current().Init(
            logLevel,
            rotationSize,
            (domain, level, message) => // capture log
            {
                // The first message from a domain creates and caches its logger, and later
                // messages reuse it.
                if (!loggers.TryGetValue(domain, out var logger))
                {
                    logger = loggerFactory.CreateLogger(domain);
                    loggers.Add(domain, logger);
                }

                var logLevel = level.ToLogLevel();
                logger.Log(logLevel, message.TrimEnd());
            });
    }

    /// <summary>
    /// Configures and starts the SDK client and returns false if the SDK's Init fails. The order of
    /// steps matters: logging starts first so SDK messages are captured, FIPS is set before
    /// SetSSLProperties reads it, and connection, SSL and display settings are applied before Init.
    /// Icons, feature flags and add-in settings follow only after Init succeeds.
    /// </summary>
    public bool Initialize()
    {
        // init logger
        SetupLogger();

        var sdkClient = HorizonClient.Current();

        if (groupPolicies.EnableFIPSMode != null)
        {
            sdkClient.EnableFIPSMode = (bool)groupPolicies.EnableFIPSMode;
        }

        if (groupPolicies.GlobalMaxDumpCount != null)
        {
            sdkClient.GlobalMaxDumpCount = (int)groupPolicies.GlobalMaxDumpCount;
        }

        if (groupPolicies.GlobalDumpType != null)
        {
            sdkClient.GlobalDumpType = groupPolicies.GlobalDumpType;
        }

        sdkClient.BENITServerConnectionMode = groupPolicies.BENITServerConnectionMode;
        sdkClient.BENITServerTcpConnectCount = groupPolicies.BENITTcpConnectCount;
        sdkClient.BENITServerUdpSendCount = groupPolicies.BENITUdpSendCount;
        sdkClient.TunnelProxyBypassList = groupPolicies.TunnelProxyBypassList;
        sdkClient.ProxyFailoverPingTimeoutSec = groupPolicies.ProxyFailoverPingTimeoutSec;

        sdkClient.IpProtocolUsage = groupPolicies.IpProtocolUsage;

        // A missing list becomes an empty array, so the SDK receives an array here rather than
        // null.
        sdkClient.ServersTrustedForCreds = groupPolicies.ServersTrustedForDelegation?.ToArray() ?? [];

        sdkClient.AllowDataSharing = groupPolicies.AllowDataSharing ?? preference.DataSharingAllowed;

        // Only an explicit true enables this; null counts as false.
        sdkClient.ClientInfoSkipMachineDNEnabled = groupPolicies.ClientInfoSkipMachineDN == true;

        // Both features count as supported unless the policy marks them as disabled.
        sdkClient.CodeDownloadSupported = !groupPolicies.IsFeatureDisabled(Features.WinCodeDownload);

        sdkClient.ComplianceCheckSupported = !groupPolicies.IsFeatureDisabled(Features.ComplianceCheck);

        sdkClient.CanDisableAVBuffering = (bool)groupPolicies.CanDisableAVBuffering;

        // A null policy counts as enabled; only an explicit false turns USB redirection off.
        sdkClient.UsbVirtualChannelEnabled = groupPolicies.UsbVirtualChannelEnabled != false;

        // Null or empty entries are dropped, and a missing list becomes an empty array.
        sdkClient.DeniedMacAddressList =
            groupPolicies.DeniedMacAddressList?.Where(s => !string.IsNullOrEmpty(s)).ToArray() ?? [];

        // Set Localized message file path
        sdkClient.LocalizedMessageDomain = "evteto-view";
        // Message catalogs are looked up in a messages folder beside the executing assembly, under
        // the fixed domain set just above.
        sdkClient.LocalizedMessagePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, "messages");

        // Set SSL properties
        SetSSLProperties(sdkClient);

        // Set RMKS properties
        SetRmksProperties(sdkClient);

        // Init HorizonClient
        if (!sdkClient.Init(app.LanguageName))
        {
            // Returning here skips every setting below, including the partner shutdown handler, so
            // none of the post-Init configuration is applied.
            return false;
        }

        // Save flag for launch by partner api
        app.SetParametricLaunchedByAPI(sdkClient.LaunchedByPartnerAPI);

        // icons, will be used by desktop/application window and taskbar window
        var iconPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, "Assets");
        // Only file paths are passed to the SDK; the icon files are expected in an Assets folder
        // beside the executing assembly.
        sdkClient.DesktopIcon = Path.Combine(iconPath, "desktop.ico");
        sdkClient.Windows365DesktopIcon = Path.Combine(iconPath, "Windows365.ico");
        sdkClient.ApplicationIcon = Path.Combine(iconPath, "application.ico");

        SetCuiFeatureFlags(sdkClient);

        sdkClient.VirtualChannelDLLs = groupPolicies.VirtualChannelDLLs;
        if (groupPolicies.NoTSCAddins != null)
        {
            sdkClient.NoTSCAddins = (bool)groupPolicies.NoTSCAddins;
        }

        // The flag's current value is copied once at this point, so it has to be set before
        // Initialize; later changes to the property do not reach the SDK.
        sdkClient.NoEvteToAddins = NoEvteToAddins;
        // A partner app's shutdown request is turned into an application-wide ShutdownEvent by the
        // handler below.
        sdkClient.PartnerAppShutDownClient.Handler += PartnerAppShutDownClientHandler;
        sdkClient.LoginScreenLongevityEnabled = groupPolicies.LoginScreenLongevityEnabled;

        if (groupPolicies.AllowResolutionDpiSync != null)
        {
            sdkClient.AllowSyncResolutionDpiToServer = (bool)groupPolicies.AllowResolutionDpiSync;
        }

        // A null pause policy counts as false, and a null timeout becomes 0.
        sdkClient.ForceUnityPaused = groupPolicies.ForceUnityPaused == true;

        sdkClient.ForceUnityTimeout = groupPolicies.ForceUnityTimeout ?? 0;

        if (groupPolicies.RunCodeAsSystem != null)
        {
            sdkClient.RunCodeAsSystem = (bool)groupPolicies.RunCodeAsSystem;
        }

        return true;
    }

    /// <summary>
    /// Exits the client before the logger, so messages logged while the client shuts down still
    /// reach the logging callback.
    /// </summary>
    public void Uninitialize()
    {
        HorizonClient.Current().Exit();
        HorizonLogger.Current().Exit();
    }

    /// <summary>
    /// Read from the SDK on each access and formatted as the version followed by the build number
    /// in parentheses, for example 8.0 and 100 give "8.0 (100)".
    /// </summary>
    public string ProductBuild => HorizonClient.Current().ProductVersion + " (" + HorizonClient.Current().BuildNumber + ")";
    public string MarketVersion => HorizonClient.Current().MarketVersion;
    public string HelpURL
    {
        get
        {
            // Keeps only the part before the first dot, so 5.2 becomes 5, and a version without a
            // dot is used whole. The localized LanguageNameInHelpLink entry selects the language
            // segment of the help address.
            var version = MarketVersion.Contains('.') ? MarketVersion[..MarketVersion.IndexOf('.')] : MarketVersion;
            return "https://docs.example/" + localizer["LanguageNameInHelpLink"] + "/Desktop-Client-for-Windows/" + version + "/client-windows-installation/GUID-A79B41B5-0C3E-43C1-98B0-55D1CCA6712F.html";
        }
    }

    public string CopyrightYears => HorizonClient.Current().CopyrightYears;

    public bool AllowDataSharing { set => HorizonClient.Current().AllowDataSharing = value; }

    /// <summary>
    /// The supressUI flag is only logged; the shutdown is published to ShutdownEvent subscribers
    /// either way.
    /// </summary>
    private void PartnerAppShutDownClientHandler(bool supressUI)
    {
        logger.LogDebug("Received shutdown request from partner app with supressUI: {SupressUI}.", supressUI);
        eventAggregator.GetEvent<ShutdownEvent>().Publish();
    }

    public bool LaunchedByPartnerAPI => HorizonClient.Current().LaunchedByPartnerAPI;

    // Guest info strings
    public string Domain => HorizonClient.Current().Domain();
    /// <summary>
    /// Like the other read-through properties, these call the SDK on every access and cache
    /// nothing.
    /// </summary>
    public string HostName => HorizonClient.Current().HostName();
    public string IpAddress => HorizonClient.Current().IpAddress();
    public string MacAddress => HorizonClient.Current().MacAddress();

    /// <summary>
    /// A plain flag held here; Initialize copies it into the SDK once.
    /// </summary>
    public bool NoEvteToAddins { get; set; }

    /// <summary>
    /// These report the SDK's view of the local decode hardware and are read fresh on each access.
    /// </summary>
    public bool HardwareSupportsHEVC => HorizonClient.Current().HardwareSupportsHEVC;
    public bool HardwareSupportsHEVCYUV444 => HorizonClient.Current().HardwareSupportsHEVCYUV444;
    public bool HardwareSupportsHEVCHDR => HorizonClient.Current().HardwareSupportsHEVCHDR;
    public bool HardwareSupportsAV1 => HorizonClient.Current().HardwareSupportsAV1;
}
