/*
 * Wraps one SDK IHorizonSession for the application and ties it to its server, the server's group
 * policies and a per-session preference. The constructor picks that preference, using the farm
 * entry for applications and the desktop entry otherwise, and routes the SDK's Connected,
 * Disconnected, Connecting and Loading events to the ISessionService. Connect applies folder
 * redirection and, for RDP sessions, the policy-driven RDP settings before asking the factory for
 * a remote window, then registers desktop hot keys. Most other members forward straight to the SDK
 * session, some through `?.` and some without. Dispose releases the SDK session once.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;

namespace EvteTo.Horizon.Client.Models;

/// <summary>
/// Object that represent a Session.
/// </summary>
public class Session : ISession, IDisposable
{
    #region Fields

    /// <summary>
    /// The server to which this Session belongs.
    /// </summary>
    private readonly IServer server;

    /// <summary>
    /// The remote window factory for creating new RemoteWindow instances.
    /// </summary>
    private readonly IRemoteWindowFactory remoteWindowFactory;
    /// <summary>
    /// Used only by Connect, to register hot keys for desktop sessions.
    /// </summary>
    private readonly IHotKeyService hotKeyService;
    /// <summary>
    /// Receives the forwarded SDK lifecycle events, as well as the SwitchTo and Minimize requests.
    /// </summary>
    private readonly ISessionService sessionService;

    /// <summary>
    /// The remote window of this Session.
    /// </summary>
    private IRemoteWindow remoteWindow;

    /// <summary>
    /// The session SDK.
    /// </summary>
    private IHorizonSession session;

    /// <summary>
    /// Group policies from server.
    /// </summary>
    private IGroupPolicies groupPolicies;

    /// <summary>
    /// Set once in the constructor. For applications it is the farm preference keyed by OriginId,
    /// and otherwise the desktop preference keyed by the session Id.
    /// </summary>
    private ISessionPreference sessionPreference;

    /// <summary>
    /// Set by Dispose(bool), so that a second Dispose call does nothing.
    /// </summary>
    private bool disposed;

    #endregion Fields

    #region Private Methods

    /// <summary>
    /// Copies each RDP group policy into the SDK session's RdpSettings. A policy the server left
    /// null falls back to the value after `??`; for example, a null RdpColorDepth gives 32, while
    /// 16 from the server stays 16. Connect calls this before the remote window is created.
    /// </summary>
    private void SetupRdpSettings()
    {
        // Sessions on other protocols keep their RdpSettings untouched.
        if (session.Protocol != HorizonProtocol.PROTOCOL_RDP)
        {
            return;
        }
        var settings = session.RdpSettings;
        settings.ColorDepth = groupPolicies.RdpColorDepth ?? 32;
        settings.AudioRedirectionMode = groupPolicies.RdpAudioRedirectionMode ?? 0;
        settings.KeyboardHookMode = groupPolicies.RdpKeyboardHookMode ?? 2;
        settings.BitmapCacheSize = groupPolicies.RdpBitmapCacheSize ?? 0;
        settings.BitmapVirtualCacheSize = groupPolicies.RdpBitmapVirtualCacheSize ?? 0;
        settings.BitmapVirtualCache16BppSize = groupPolicies.RdpBitmapVirtualCache16BppSize ?? 0;
        settings.BitmapVirtualCache24BppSize = groupPolicies.RdpBitmapVirtualCache24BppSize ?? 0;
        settings.BitmapVirtualCache32BppSize = groupPolicies.RdpBitmapVirtualCache32BppSize ?? 0;

        settings.DisableWallpaper = groupPolicies.RdpDisableWallpaper ?? false;
        settings.DisableFullWindowDrag = groupPolicies.RdpDisableFullWindowDrag ?? false;
        settings.DisableMenuAnimations = groupPolicies.RdpDisableMenuAnimations ?? false;
        settings.DisableTheming = groupPolicies.RdpDisableTheming ?? false;
        settings.EnableEnhancedGraphics = groupPolicies.RdpEnableEnhancedGraphics ?? false;
        settings.DisableCursorShadow = groupPolicies.RdpDisableCursorShadow ?? false;

        // These redirection and performance flags default to on when the server sets no policy,
        // unlike the visual-effect flags above, which default to off.
        settings.RedirectDrives = groupPolicies.RdpRedirectDrives ?? true;
        settings.AudioRedirectionEnable = groupPolicies.RdpAudioRedirectionEnable ?? true;
        settings.RedirectPrinters = groupPolicies.RdpRedirectPrinters ?? true;
        settings.RedirectPorts = groupPolicies.RdpRedirectPorts ?? true;
        settings.RedirectSmartCards = groupPolicies.RdpRedirectSmartCards ?? true;
        settings.RedirectClipboard = groupPolicies.RdpRedirectClipboard ?? true;
        settings.EnableCompression = groupPolicies.RdpEnableCompression ?? true;
        settings.ShadowBitmap = groupPolicies.RdpShadowBitmap ?? true;

        // The defaults in this group are mixed, so check each one separately when changing it.
        settings.CachePersistenceActive = groupPolicies.RdpCachePersistenceActive ?? false;
        settings.RedirectPlugAndPlayDevices = groupPolicies.RdpRedirectPlugAndPlayDevices ?? true;
        settings.FontSmoothing = groupPolicies.RdpFontSmoothing ?? true;
        settings.DesktopComposition = groupPolicies.RdpDesktopComposition ?? true;
        settings.EnableAutoReconnect = groupPolicies.RdpEnableAutoReconnect ?? false;
        settings.RedirectAudioCapture = groupPolicies.RdpRedirectAudioCapture ?? false;
        settings.EnableCredSspSupport = groupPolicies.RdpEnableCredSspSupport ?? false;
    }
    #endregion Private Methods

    #region Public Constructors

    /// <summary>
    /// Initialize an instance of <see cref="Session"/>.
    /// </summary>
    /// <param name="session">The SDK IHorizonSession to which this Session will interact.</param>
    /// <param name="server">The SDK server to which this Session will interact.</param>
    /// <param name="groupPolicies">Group policies of the server.</param>
    /// <param name="sessionService">Session service with session events.</param>
    /// <param name="remoteWindowFactory">The remote window factory for creating new RemoteWindow instances.</param>
    /// <param name="hotKeyService">The hot key service for registering/unregistering hot keys used by the
    /// application.</param>
    public Session(IHorizonSession session, IServer server, IGroupPolicies groupPolicies, ISessionService sessionService,
        IRemoteWindowFactory remoteWindowFactory, IHotKeyService hotKeyService)
    {
        this.session = session;
        this.server = server;
        this.remoteWindowFactory = remoteWindowFactory;
        this.hotKeyService = hotKeyService;
        this.groupPolicies = groupPolicies;
        this.sessionService = sessionService;

        // IsApplication reads this.session, so the session field must already be assigned above
        // before this line runs.
        sessionPreference = IsApplication ?
            server.ServerPreference.GetFarm(session.OriginId) :
            server.ServerPreference.GetDesktop(session.Id);

        // The handlers added here capture this Session, so the SDK session's events keep this
        // object reachable for as long as the SDK session holds them.
        AddEventHandlers(session, sessionService);
    }

    private void AddEventHandlers(IHorizonSession session, ISessionService sessionService)
    {
        // The SDK event arguments are dropped, except for Disconnected, which passes its error on
        // to the service.
        session.Connected.Handler += (s) =>
        {
            sessionService.SessionConnected(this);
        };
        session.Disconnected.Handler += (error) =>
        {
            sessionService.SessionDisconnected(this, error);
        };
        session.Connecting.Handler += (error) =>
        {
            sessionService.SessionConnecting(this);
        };
        session.Loading.Handler += (error) =>
        {
            sessionService.SessionLoading(this);
        };
    }

    #endregion Public Constructors

    #region Public Properties

    /// <inheritdoc/>
    public string Id => session?.Id;

    /// <inheritdoc/>
    public string Name => session?.Name;

    /// <inheritdoc/>
    public IServer Server => server;

    /// <inheritdoc/>
    public bool IsDesktop => session.IsDesktop;

    /// <inheritdoc/>
    public bool IsApplication => session.IsApplication;

    /// <inheritdoc/>
    public bool IsCollaboration => session.IsCollaboration;

    /// <inheritdoc/>
    public bool CanReset => session.CanReset;

    /// <inheritdoc/>
    public bool CanRestart => session.CanRestart;

    /// <inheritdoc/>
    public RemoteProtocol Protocol => session.Protocol.ToRemoteProtocol();

    /// <inheritdoc/>
    public DesktopLayout DesktopLayout => session.DesktopLayout.ToDesktopLayout();

    /// <inheritdoc/>
    public ISessionPreference Preference => sessionPreference;

    /// <inheritdoc/>
    public List<IRunningApplication> RunningApplications => session.RunningApplications
        .Select(app => new RunningApplication(app))
        .ToList<IRunningApplication>();

    /// <inheritdoc/>
    public bool ClientEnableMMR
    {
        // Write-only: the value is forwarded to the SDK and cannot be read back through this
        // wrapper.
        set { session.ClientEnableMMR = value; }
    }

    /// <inheritdoc/>
    public UsbSessionState UsbSessionState => session.UsbSessionState.ToUsbSessionState();

    /// <inheritdoc/>
    public StorageDriveSessionState StorageDriveSessionState => session.StorageDriveSessionState.ToStorageDriveSessionState();

    /// <inheritdoc/>
    public bool AutoConnectUsbOnInsert
    {
        get { return session.AutoConnectUsbOnInsert; }
        set { session.AutoConnectUsbOnInsert = value; }
    }

    /// <inheritdoc/>
    public void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidpidList)
    {
        // Each tuple is a vendor id and product id pair, passed to the SDK unchanged.
        session.SetAutoConnectUsbDevicesOnInsert(vidpidList);
    }

    /// <inheritdoc/>
    public bool AllowDisplayScaling
    {
        set { session.AllowDisplayScaling = value; }
    }

    /// <inheritdoc/>
    public bool AutoConnectUsbOnStartup
    {
        get { return session.AutoConnectUsbOnStartup; }
        set { session.AutoConnectUsbOnStartup = value; }
    }

    /// <inheritdoc/>
    public void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidpidList)
    {
        session.SetAutoConnectUsbDevicesOnStartup(vidpidList);
    }

    /// <inheritdoc/>
    public bool HasRemotableContent => session.HasRemotableContent;

    /// <inheritdoc/>
    public bool IsMeaningful => !session.InPrelaunchMode && session.HasRemotableContent;

    /// <inheritdoc/>
    public bool InPrelaunchMode => session.InPrelaunchMode;

    /// <inheritdoc/>
    public int LogoffAfterDisconnectMins => session.LogoffAfterDisconnectMins;

    /// <inheritdoc/>
    public bool IsForeverSession => session.IsForeverSession;

    /// <inheritdoc/>
    public bool IsSyncToggleKeysSupported => session.IsDesktop ? session.IsSyncToggleKeysSupported : true;

    /// <inheritdoc/>
    public bool IsMultiLaunchMode => session.IsMultiLaunchMode;

    /// <inheritdoc/>
    public bool IsRelativeMouseSupported => session.IsRelativeMouseSupported == HorizonRelativeMouseSupport.REMOTE_ENABLED;

    /// <inheritdoc/>
    public bool RelativeMouseEnabled
    {
        get { return session.RelativeMouseEnabled; }
        set { session.RelativeMouseEnabled = value; }
    }

    /// <inheritdoc/>
    public bool IsFullscreen => session.IsFullscreen;

    #endregion Public Properties

    #region Public Methods

    /// <inheritdoc/>
    public void AddRedirectUrl(string url)
    {
        session.AddRedirectUrl(url);
    }

    /// <inheritdoc/>
    public bool Connect(IPreference preference)
    {
        // The spread copies SharingDirectories into a new list. The bool result is ignored, so a
        // server that disables sharing does not stop the connection.
        ApplyFolderRedirectionSetting(preference.SharingAccessRemovable, [.. preference.SharingDirectories]);

        // Runs before CreateRemoteWindow, so the RDP settings are in place when the window is
        // built from the session.
        SetupRdpSettings();

        // The window is kept in a field; its presence alone decides what Connect returns.
        remoteWindow = remoteWindowFactory.CreateRemoteWindow(this, session);

        if (IsCollaboration)
        {
            // A null server or a false preference skips fit-to-viewer; only collaboration sessions
            // reach this check.
            if (this.server?.ServerPreference.ShadowSessionFitToViewer ?? false)
            {
                SetFitToViewer(true);
            }
        }

        if (IsDesktop)
        {
            // Application and other non-desktop sessions register no hot keys here.
            hotKeyService.RegisterDesktopHotKeys(this);
        }

        // True only when the factory returned a window. The folder redirection and RDP steps do
        // not affect the result.
        return remoteWindow != null;
    }

    /// <inheritdoc/>
    public void Disconnect()
    {
        session?.Disconnect();
    }

    /// <inheritdoc/>
    public void SetLocalIMEEnable(bool enabled)
    {
        session.SetLocalIMEEnable(enabled);
    }

    /// <inheritdoc/>
    public void SetEnableWebRTCRedirection(bool enabled)
    {
        session.SetEnableWebRTCRedirection(enabled);
    }

    /// <inheritdoc/>
    public bool ApplyFolderRedirectionSetting(bool autoAccessRemovable, IList<string> sharingFolders)
    {
        //not support if server disable folder redirection
        if (groupPolicies.DisableSharing == true)
        {
            // DisableSharing is a nullable bool and only an explicit true returns here; null or
            // false goes on. The SDK is not called in this case.
            return false;
        }

        // An empty sharingFolders still sends a setting, one with no folders and only the
        // removable-access flag.
        var setting = new HorizonFolderRedirectionSetting();
        setting.AllowAccessRemovable = autoAccessRemovable;
        foreach (string folder in sharingFolders)
        {
            setting.FolderRedirectionList.Add(new HorizonFolderRedirectionItem(folder));
        }

        // The SDK's result is returned as is.
        return session.ApplyFolderRedirectionSetting(setting);
    }

    /// <inheritdoc/>
    public void SetGeolocationRedirectionEnabled(bool enabled)
    {
        session.SetGeolocationRedirectionEnabled(enabled);
    }

    /// <inheritdoc/>
    public List<IUsbDevice> EnumerateUsbDevices()
    {
        List<IUsbDevice> usbDevices = [];
        // Every call creates new UsbDevice wrappers, so event subscriptions made on wrappers from
        // an earlier call stay on those objects.
        foreach (IHorizonUsbDevice usbDevice in session.EnumerateUsbDevices())
        {
            usbDevices.Add(new UsbDevice(usbDevice));
        }
        return usbDevices;
    }

    /// <inheritdoc/>
    public List<IStorageDrive> EnumerateStorageDrives()
    {
        List<IStorageDrive> storageDrives = [];
        foreach (IHorizonStorageDrive storageDrive in session.EnumerateStorageDrives())
        {
            storageDrives.Add(new StorageDrive(storageDrive));
        }
        return storageDrives;
    }

    /// <inheritdoc/>
    public void SetWebrtcSharingPerm(bool allowed)
    {
        // The token is left null, and only the allow or deny permission is sent.
        HorizonWebrtcSharingResult result = new HorizonWebrtcSharingResult();
        result.permission = allowed ? HorizonWebrtcSharingPerm.HORIZON_WEBRTC_SHARING_ALLOW : HorizonWebrtcSharingPerm.HORIZON_WEBRTC_SHARING_DENY;
        result.token = null;
        session?.SetWebrtcSharingPerm(result);
    }

    /// <inheritdoc/>
    public string GetJumpListIconWithPath()
    {
        // The entitlement is matched by display name, taking the first one whose Name equals this
        // session's Name; when none matches, an empty string is returned.
        IEntitlement entitlement = Server.GetEntitlements()
                    .FirstOrDefault(e => e.Name == Name);

        if (entitlement == null)
        {
            return string.Empty;
        }

        return entitlement.GetJumpListIconWithPath();
    }

    /// <summary>
    /// Sets the fit to viewer.
    /// </summary>
    /// <param name="fitToViewer">fit to viewer enabled</param>
    public void SetFitToViewer(bool fitToViewer)
    {
        // A null session makes this a no-op.
        session?.SetFitToViewer(fitToViewer);
    }

    /// <summary>
    /// Releases all resource used by the <see cref="Session"/> object.
    /// </summary>
    /// <remarks>Call <see cref="Dispose"/> when you are finished using the <see cref="Session"/>. The
    /// <see cref="Dispose"/> method leaves the <see cref="Session"/> in an unusable state. After calling
    /// <see cref="Dispose"/>, you must release all references to the <see cref="Session"/> so the garbage
    /// collector can reclaim the memory that the <see cref="Session"/> was occupying.</remarks>
    public void Dispose()
    {
        // No finalizer is declared, so the disposing flag is always true on this path.
        Dispose(true);
    }

    /// <summary>
    /// Dispose the object.
    /// </summary>
    /// <param name="disposing">Should dispose or not.</param>
    protected virtual void Dispose(bool disposing)
    {
        // A repeated call returns before touching the SDK session again.
        if (disposed)
        {
            return;
        }

        // Only the SDK session is released, and only if it implements IDisposable; remoteWindow
        // and the event handlers are left as they are.
        if (disposing)
        {
             (session as IDisposable)?.Dispose();
        }

        disposed = true;
    }

    /// <inheritdoc/>
    public void SetAutoSyncToggleKeysMode(ToggleKey toggleKeys)
    {
        // The flags are passed to the SDK as the enum's underlying integer value.
        session.SetAutoSyncToggleKeysMode((int)toggleKeys);
    }

    /// <inheritdoc/>
    public void AddHookedHotKey(uint key, uint modifier)
    {
        // Null-safe, so no hot key is registered when there is no SDK session.
        session?.RegisterHookedHotKey(key, modifier);
    }

    /// <inheritdoc/>
    public void SwitchTo()
    {
        // Switching is left to the session service, which receives this Session.
        sessionService.SwitchToSession(this);
    }

    /// <inheritdoc/>
    public void RequestGrab(uint delayMS)
    {
        // The delay is in milliseconds and is passed through to the SDK unchanged.
        session?.RequestGrab(delayMS);
    }

    /// <inheritdoc/>
    public void RequestUngrab()
    {
        session?.RequestUngrab();
    }

    /// <inheritdoc/>
    public void Minimize()
    {
        // Minimizing is left to the session service rather than to the SDK session or the remote
        // window.
        sessionService.MinimizeSession(this);
    }

    #endregion Public Methods
}
