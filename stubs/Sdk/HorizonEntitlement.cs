// Stand-in for the vendor's client engine SDK (a desktop or application the user is entitled to): a plain stand-in, not the real thing.
using System.Security;

namespace EvteTo.Horizon.Client.SDK;

public interface IHorizonEntitlement
{
    string Id { get; }
    string Name { get; }
    string OriginId { get; }
    string SessionId { get; }
    string BrokerUrl { get; set; }
    SecureString DSpecToken { get; set; }
    SecureString SamlArtifact { get; set; }
    bool IsDesktop { get; }
    bool IsCollaboration { get; }
    bool IsApplication { get; }
    bool IsApplicationSession { get; }
    bool HasRemotableAssests { get; }
    bool CanPreLaunch { get; }
    bool CanLogoff { get; }
    bool CanReset { get; }
    bool CanRestart { get; }
    bool IsFavorite { get; set; }
    bool AutoConnectUsbOnStartup { get; set; }
    bool AutoConnectUsbOnInsert { get; set; }
    bool IsMultiLaunchMode { get; set; }
    HorizonEntitlementSource Source { get; }
    HorizonAppMultiSessionMode AppMultiSessionMode { get; }
    HorizonProtocol PreferredProtocol { get; set; }
    HorizonProtocol DefaultProtocol { get; }
    IEnumerable<HorizonProtocol> SupportedProtocols { get; }
    HorizonDesktopLayout DesktopLayout { get; set; }
    HorizonSize ViewSize { get; set; }
    HorizonSize PreferredRemoteResolution { get; set; }
    HorizonSize RemoteResolution { get; set; }
    IList<int> Monitors { get; set; }
    int RemoteSystemDPI { get; set; }
    int PreferredRemoteSystemDPI { get; set; }
    void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidPid);
    void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidPid);
    string GetAppPreferredIcon();
    string GetJumpListIconWithPath();
    bool CreateShortcuts(HorizonShortcutLocation where);
    void AddRedirectUrl(string url);
    void SetFilePathList(string[] paths);
    void SetAppCommandLine(string cmdLine);
}

/// <summary>
/// An entitlement of one server: from the broker's data, or made on demand by RequireEntitlement.
/// Launch settings the client sets on it are kept for the launch.
/// </summary>
public class HorizonEntitlement : IHorizonEntitlement
{
    private readonly HorizonServer server;
    private readonly StandInEntitlement data;
    private readonly StandInEntitlementKind kind;

    internal HorizonEntitlement(HorizonServer server, StandInEntitlement data)
        : this(server, data.Id, data.Name, data.Kind)
    {
        this.data = data;
        Source = HorizonEntitlementSource.Broker;
        PreferredProtocol = data.DefaultProtocol;
        IsMultiLaunchMode = data.MultiSessionMode is HorizonAppMultiSessionMode.Enabled or HorizonAppMultiSessionMode.Enforced;
    }

    internal HorizonEntitlement(HorizonServer server, string id, string name, StandInEntitlementKind kind)
    {
        this.server = server;
        this.kind = kind;
        Id = id;
        Name = name;
        Source = HorizonEntitlementSource.Titan;
        // The engine proposes the primary monitor's size as the remote resolution.
        var primary = StandIn.DataOrEmpty.Monitors.FirstOrDefault(m => m.Primary);
        if (primary != null)
        {
            PreferredRemoteResolution = new HorizonSize { Width = primary.Width, Height = primary.Height };
        }
    }

    public string Id { get; }
    public string Name { get; }
    public string OriginId => data?.OriginId;
    /// <summary>The id of its live session, else the one the broker reports.</summary>
    public string SessionId => server.SessionOf(Id)?.Id ?? data?.SessionId;
    public HorizonEntitlementSource Source { get; }

    public bool IsDesktop => kind == StandInEntitlementKind.Desktop;
    public bool IsApplication => kind == StandInEntitlementKind.Application;
    public bool IsApplicationSession => kind == StandInEntitlementKind.ApplicationSession;
    /// <summary>A collaboration (shadow) session is one the client named in CollaborationSessions.</summary>
    public bool IsCollaboration => server.CollaborationSessions?.Contains(Id) == true;
    public bool HasRemotableAssests => data?.RemotableAssets.Count > 0;
    public bool CanPreLaunch => data?.CanPreLaunch == true;
    public bool CanLogoff => data?.CanLogoff == true;
    public bool CanReset => data?.CanReset == true;
    public bool CanRestart => data?.CanRestart == true;
    public HorizonAppMultiSessionMode AppMultiSessionMode => data?.MultiSessionMode ?? HorizonAppMultiSessionMode.None;
    public HorizonProtocol DefaultProtocol => data?.DefaultProtocol ?? HorizonProtocol.PROTOCOL_INVALID;
    public IEnumerable<HorizonProtocol> SupportedProtocols => data?.Protocols ?? [];

    public bool IsFavorite
    {
        get => server.IsFavorite(Id);
        set => server.SetFavorite(Id, value);
    }

    // Settings the client pushes in, kept for the launch.
    public string BrokerUrl { get; set; }
    public SecureString DSpecToken { get; set; }
    public SecureString SamlArtifact { get; set; }
    public bool AutoConnectUsbOnStartup { get; set; }
    public bool AutoConnectUsbOnInsert { get; set; }
    public bool IsMultiLaunchMode { get; set; }
    public HorizonProtocol PreferredProtocol { get; set; }
    public HorizonDesktopLayout DesktopLayout { get; set; }
    public HorizonSize ViewSize { get; set; }
    public HorizonSize PreferredRemoteResolution { get; set; }
    public HorizonSize RemoteResolution { get; set; }
    public IList<int> Monitors { get; set; }
    public int RemoteSystemDPI { get; set; }
    public int PreferredRemoteSystemDPI { get; set; }
    public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnStartup { get; private set; }
    public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnInsert { get; private set; }
    public List<string> RedirectUrls { get; } = [];
    public string[] FilePaths { get; private set; }
    public string AppCommandLine { get; private set; }
    public HashSet<HorizonShortcutLocation> ShortcutLocations { get; } = [];

    public void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidPid) => AutoConnectUsbDevicesOnStartup = vidPid;

    public void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidPid) => AutoConnectUsbDevicesOnInsert = vidPid;

    public string GetAppPreferredIcon() => server.IconPath(Id);

    public string GetJumpListIconWithPath() => server.IconPath(Id);

    public bool CreateShortcuts(HorizonShortcutLocation where)
    {
        HorizonLogger.Log("sdk.server", HorizonLogLevel.Info, $"Shortcut to {Name} created on {where}");
        ShortcutLocations.Add(where);
        return true;
    }

    public void AddRedirectUrl(string url) => RedirectUrls.Add(url);

    public void SetFilePathList(string[] paths) => FilePaths = paths;

    public void SetAppCommandLine(string cmdLine) => AppCommandLine = cmdLine;

    public override string ToString() => Name ?? Id;
}
