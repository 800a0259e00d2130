// Stand-in for the vendor's client engine SDK (a remote session and its USB devices and drives): a plain stand-in, not the real thing.
namespace EvteTo.Horizon.Client.SDK;

public interface IHorizonSession
{
    string Id { get; }
    string Name { get; }
    string OriginId { get; }
    HorizonProtocol Protocol { get; }
    HorizonRdpSettings RdpSettings { get; }
    HorizonDesktopLayout DesktopLayout { get; }
    bool IsDesktop { get; }
    bool IsApplication { get; }
    bool IsCollaboration { get; }
    bool CanReset { get; }
    bool CanRestart { get; }
    bool HasRemotableContent { get; }
    bool InPrelaunchMode { get; }
    bool IsForeverSession { get; }
    bool IsSyncToggleKeysSupported { get; }
    bool IsMultiLaunchMode { get; }
    bool IsFullscreen { get; }
    int LogoffAfterDisconnectMins { get; }
    HorizonSessionDisconnectedReason DisconnectedReason { get; }
    HorizonRelativeMouseSupport IsRelativeMouseSupported { get; }
    bool RelativeMouseEnabled { get; set; }
    bool AutoConnectUsbOnInsert { get; set; }
    bool AutoConnectUsbOnStartup { get; set; }
    bool ClientEnableMMR { get; set; }
    bool AllowDisplayScaling { get; set; }
    HorizonUsbSessionState UsbSessionState { get; }
    HorizonStorageDriveSessionState StorageDriveSessionState { get; }
    IEnumerable<IHorizonRunningApplication> RunningApplications { get; }
    void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidPid);
    void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidPid);
    void AddRedirectUrl(string url);
    void Disconnect();
    void SetLocalIMEEnable(bool enabled);
    void SetEnableWebRTCRedirection(bool enabled);
    void SetGeolocationRedirectionEnabled(bool enabled);
    void SetFitToViewer(bool fitToViewer);
    bool ApplyFolderRedirectionSetting(HorizonFolderRedirectionSetting setting);
    IEnumerable<IHorizonUsbDevice> EnumerateUsbDevices();
    IEnumerable<IHorizonStorageDrive> EnumerateStorageDrives();
    void SetWebrtcSharingPerm(HorizonWebrtcSharingResult result);
    void SetAutoSyncToggleKeysMode(int toggleKeys);
    void RegisterHookedHotKey(uint key, uint modifier);
    void RequestGrab(uint delayMS);
    void RequestUngrab();

    HorizonEvent<IHorizonSession> Connected { get; }
    HorizonEvent<string> Disconnected { get; }
    HorizonEvent<string> Connecting { get; }
    HorizonEvent<string> Loading { get; }
}

/// <summary>
/// A session made by a launch. Its id is the broker's session id when the data gives one, else
/// the entitlement's id. What the client sets on it is kept and readable.
/// </summary>
public class HorizonSession : IHorizonSession, IDisposable
{
    private readonly HorizonServer server;
    private readonly StandInEntitlementKind kind;
    private readonly List<HorizonUsbDevice> usbDevices;
    private readonly List<HorizonStorageDrive> drives;
    private bool connected = true;
    private bool disposed;

    internal HorizonSession(HorizonServer server, IHorizonEntitlement entitlement, StandInEntitlement data, bool prelaunch)
    {
        this.server = server;
        kind = data.Kind;
        Id = string.IsNullOrEmpty(data.SessionId) ? data.Id : data.SessionId;
        EntitlementId = data.Id;
        Name = entitlement.Name ?? data.Name;
        OriginId = data.OriginId;
        Protocol = entitlement.PreferredProtocol != HorizonProtocol.PROTOCOL_INVALID ? entitlement.PreferredProtocol : data.DefaultProtocol;
        DesktopLayout = entitlement.DesktopLayout;
        IsCollaboration = entitlement.IsCollaboration;
        CanReset = data.CanReset;
        CanRestart = data.CanRestart;
        InPrelaunchMode = prelaunch;
        IsForeverSession = data.ForeverSession;
        LogoffAfterDisconnectMins = data.LogoffAfterDisconnectMins;
        IsMultiLaunchMode = entitlement.IsMultiLaunchMode;
        AutoConnectUsbOnInsert = entitlement.AutoConnectUsbOnInsert;
        AutoConnectUsbOnStartup = entitlement.AutoConnectUsbOnStartup;
        AutoConnectUsbDevicesOnInsert = (entitlement as HorizonEntitlement)?.AutoConnectUsbDevicesOnInsert;
        AutoConnectUsbDevicesOnStartup = (entitlement as HorizonEntitlement)?.AutoConnectUsbDevicesOnStartup;
        RedirectUrls.AddRange((entitlement as HorizonEntitlement)?.RedirectUrls ?? []);

        // An application runs itself; an application session runs the broker's remotable assets.
        IEnumerable<string> running = kind switch
        {
            StandInEntitlementKind.Application => [Name],
            StandInEntitlementKind.ApplicationSession => data.RemotableAssets,
            _ => [],
        };
        RunningApplications = running.Select(n => (IHorizonRunningApplication)new HorizonRunningApplication(n)).ToList();
        HasRemotableContent = !prelaunch && (kind != StandInEntitlementKind.ApplicationSession || data.RemotableAssets.Count > 0);

        var machine = StandIn.DataOrEmpty;
        usbDevices = machine.UsbDevices.Select(d => new HorizonUsbDevice(d)).ToList();
        drives = machine.StorageDrives.Select(d => new HorizonStorageDrive(d)).ToList();
    }

    public string Id { get; }
    /// <summary>The id of the entitlement launched.</summary>
    public string EntitlementId { get; }
    public string Name { get; }
    public string OriginId { get; }
    public HorizonProtocol Protocol { get; }
    public HorizonRdpSettings RdpSettings { get; } = new();
    public HorizonDesktopLayout DesktopLayout { get; }
    public bool IsDesktop => kind == StandInEntitlementKind.Desktop;
    public bool IsApplication => !IsDesktop;
    public bool IsCollaboration { get; }
    public bool CanReset { get; }
    public bool CanRestart { get; }
    public bool HasRemotableContent { get; }
    public bool InPrelaunchMode { get; }
    public bool IsForeverSession { get; }
    public bool IsSyncToggleKeysSupported => IsDesktop;
    public bool IsMultiLaunchMode { get; }
    public bool IsFullscreen => DesktopLayout is HorizonDesktopLayout.FULLSCREEN or HorizonDesktopLayout.MULTIMONITOR;
    public int LogoffAfterDisconnectMins { get; }
    public HorizonSessionDisconnectedReason DisconnectedReason { get; private set; }
    public HorizonRelativeMouseSupport IsRelativeMouseSupported =>
        IsDesktop ? HorizonRelativeMouseSupport.REMOTE_ENABLED : HorizonRelativeMouseSupport.NOT_SUPPORTED;
    public IEnumerable<IHorizonRunningApplication> RunningApplications { get; }
    public bool IsConnected => connected;

    public HorizonUsbSessionState UsbSessionState =>
        connected && server.UsbRedirectionEnabled ? HorizonUsbSessionState.Available : HorizonUsbSessionState.Unavailable;

    public HorizonStorageDriveSessionState StorageDriveSessionState =>
        connected ? HorizonStorageDriveSessionState.Available : HorizonStorageDriveSessionState.Unavailable;

    // Settings the client pushes in.
    public bool RelativeMouseEnabled { get; set; }
    public bool AutoConnectUsbOnInsert { get; set; }
    public bool AutoConnectUsbOnStartup { get; set; }
    public bool ClientEnableMMR { get; set; }
    public bool AllowDisplayScaling { get; set; }
    public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnInsert { get; private set; }
    public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnStartup { get; private set; }
    public List<string> RedirectUrls { get; } = [];
    public bool LocalIMEEnabled { get; private set; }
    public bool WebRTCRedirectionEnabled { get; private set; }
    public bool GeolocationRedirectionEnabled { get; private set; }
    public bool FitToViewer { get; private set; }
    public HorizonFolderRedirectionSetting FolderRedirection { get; private set; }
    public HorizonWebrtcSharingResult? WebrtcSharing { get; private set; }
    public int ToggleKeysMode { get; private set; }
    public List<(uint Key, uint Modifier)> HookedHotKeys { get; } = [];
    public bool IsGrabbed { get; private set; }

    public HorizonEvent<IHorizonSession> Connected { get; } = new();
    public HorizonEvent<string> Disconnected { get; } = new();
    public HorizonEvent<string> Connecting { get; } = new();
    public HorizonEvent<string> Loading { get; } = new();

    public void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidPid) => AutoConnectUsbDevicesOnInsert = vidPid;

    public void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidPid) => AutoConnectUsbDevicesOnStartup = vidPid;

    public void AddRedirectUrl(string url) => RedirectUrls.Add(url);

    public void SetLocalIMEEnable(bool enabled) => LocalIMEEnabled = enabled;

    public void SetEnableWebRTCRedirection(bool enabled) => WebRTCRedirectionEnabled = enabled;

    public void SetGeolocationRedirectionEnabled(bool enabled) => GeolocationRedirectionEnabled = enabled;

    public void SetFitToViewer(bool fitToViewer) => FitToViewer = fitToViewer;

    public bool ApplyFolderRedirectionSetting(HorizonFolderRedirectionSetting setting)
    {
        FolderRedirection = setting;
        return setting != null;
    }

    public IEnumerable<IHorizonUsbDevice> EnumerateUsbDevices() => usbDevices.ToList();

    public IEnumerable<IHorizonStorageDrive> EnumerateStorageDrives() => drives.ToList();

    public void SetWebrtcSharingPerm(HorizonWebrtcSharingResult result) => WebrtcSharing = result;

    public void SetAutoSyncToggleKeysMode(int toggleKeys) => ToggleKeysMode = toggleKeys;

    public void RegisterHookedHotKey(uint key, uint modifier) => HookedHotKeys.Add((key, modifier));

    public void RequestGrab(uint delayMS) => IsGrabbed = true;

    public void RequestUngrab() => IsGrabbed = false;

    public void Disconnect() => End(HorizonSessionDisconnectedReason.Normal);

    /// <summary>
    /// Ends the session as the broker would (e.g. SessionStolen): its Disconnected, then the
    /// server's SessionEnded.
    /// </summary>
    public void End(HorizonSessionDisconnectedReason reason)
    {
        if (!connected)
        {
            return;
        }

        connected = false;
        DisconnectedReason = reason;
        server.Remove(this);
        HorizonLogger.Log("sdk.session", HorizonLogLevel.Info, $"Session {Id} ({Name}) ended: {reason}");
        Disconnected.Raise(null);
        server.SessionEnded.Raise(this);
    }

    public void Dispose()
    {
        if (disposed)
        {
            return;
        }

        disposed = true;
        connected = false;
        server.Remove(this);
        usbDevices.ForEach(d => d.Dispose());
        drives.ForEach(d => d.Dispose());
    }
}

public interface IHorizonUsbDevice
{
    string Name { get; }
    int Vid { get; }
    int Pid { get; }
    long Id { get; }
    HorizonUsbDeviceState State { get; }
    bool Connect();
    bool Disconnect();
    HorizonEvent<IHorizonUsbDevice> Connected { get; }
    HorizonEvent<IHorizonUsbDevice> Disconnected { get; }
}

/// <summary>A USB device of this machine, as one session sees it.</summary>
public class HorizonUsbDevice : IHorizonUsbDevice, IDisposable
{
    private bool disposed;

    internal HorizonUsbDevice(StandInUsbDevice device)
    {
        Id = device.Id;
        Name = device.Name;
        Vid = device.Vid;
        Pid = device.Pid;
    }

    public string Name { get; }
    public int Vid { get; }
    public int Pid { get; }
    public long Id { get; }
    public HorizonUsbDeviceState State { get; private set; }
    public HorizonEvent<IHorizonUsbDevice> Connected { get; } = new();
    public HorizonEvent<IHorizonUsbDevice> Disconnected { get; } = new();

    public bool Connect() => Change(HorizonUsbDeviceState.Connected, Connected);

    public bool Disconnect() => Change(HorizonUsbDeviceState.Disconnected, Disconnected);

    private bool Change(HorizonUsbDeviceState state, HorizonEvent<IHorizonUsbDevice> done)
    {
        if (disposed || State == state)
        {
            return false;
        }

        State = state;
        HorizonLogger.Log("sdk.usb", HorizonLogLevel.Info, $"USB device {Name} {state}");
        done.Raise(this);
        return true;
    }

    public void Dispose() => disposed = true;
}

public interface IHorizonStorageDrive
{
    string Name { get; }
    string Description { get; }
    HorizonStorageDriveState State { get; }
    bool Connect();
    bool Disconnect();
    HorizonEvent<IHorizonStorageDrive> Connected { get; }
    HorizonEvent<IHorizonStorageDrive> Disconnected { get; }
}

/// <summary>A storage drive of this machine, as one session sees it.</summary>
public class HorizonStorageDrive : IHorizonStorageDrive, IDisposable
{
    private bool disposed;

    internal HorizonStorageDrive(StandInStorageDrive drive)
    {
        Name = drive.Name;
        Description = drive.Description;
    }

    public string Name { get; }
    public string Description { get; }
    public HorizonStorageDriveState State { get; private set; }
    public HorizonEvent<IHorizonStorageDrive> Connected { get; } = new();
    public HorizonEvent<IHorizonStorageDrive> Disconnected { get; } = new();

    public bool Connect() => Change(HorizonStorageDriveState.Connected, Connected);

    public bool Disconnect() => Change(HorizonStorageDriveState.Disconnected, Disconnected);

    private bool Change(HorizonStorageDriveState state, HorizonEvent<IHorizonStorageDrive> done)
    {
        if (disposed || State == state)
        {
            return false;
        }

        State = state;
        HorizonLogger.Log("sdk.drive", HorizonLogLevel.Info, $"Drive {Name} {state}");
        done.Raise(this);
        return true;
    }

    public void Dispose() => disposed = true;
}
