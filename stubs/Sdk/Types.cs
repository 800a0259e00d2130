// Stand-in for the vendor's client engine SDK (small types and payloads): a plain stand-in, not the real thing.
using System.Collections;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace EvteTo.Horizon.Client.SDK;

public struct HorizonSize
{
    public int Width { get; set; }
    public int Height { get; set; }
}

public class HorizonRdpSettings
{
    public int ColorDepth { get; set; }
    public int AudioRedirectionMode { get; set; }
    public int KeyboardHookMode { get; set; }
    public int BitmapCacheSize { get; set; }
    public int BitmapVirtualCacheSize { get; set; }
    public int BitmapVirtualCache16BppSize { get; set; }
    public int BitmapVirtualCache24BppSize { get; set; }
    public int BitmapVirtualCache32BppSize { get; set; }
    public bool DisableWallpaper { get; set; }
    public bool DisableFullWindowDrag { get; set; }
    public bool DisableMenuAnimations { get; set; }
    public bool DisableTheming { get; set; }
    public bool EnableEnhancedGraphics { get; set; }
    public bool DisableCursorShadow { get; set; }
    public bool CachePersistenceActive { get; set; }
    public bool EnableAutoReconnect { get; set; }
    public bool RedirectAudioCapture { get; set; }
    public bool EnableCredSspSupport { get; set; }
    public bool RedirectDrives { get; set; }
    public bool AudioRedirectionEnable { get; set; }
    public bool RedirectPrinters { get; set; }
    public bool RedirectPorts { get; set; }
    public bool RedirectSmartCards { get; set; }
    public bool RedirectClipboard { get; set; }
    public bool EnableCompression { get; set; }
    public bool ShadowBitmap { get; set; }
    public bool RedirectPlugAndPlayDevices { get; set; }
    public bool FontSmoothing { get; set; }
    public bool DesktopComposition { get; set; }
}

public interface IHorizonRunningApplication
{
    string Name { get; }
}

internal class HorizonRunningApplication(string name) : IHorizonRunningApplication
{
    public string Name { get; } = name;
}

public interface IHorizonRtavDeviceInfo
{
    string Id { get; }
    string Name { get; }
}

/// <summary>A webcam or microphone; also the shape of those entries in the data file.</summary>
public class HorizonRtavDeviceInfo : IHorizonRtavDeviceInfo
{
    public string Id { get; set; }
    public string Name { get; set; }
}

public interface IHorizonAudioOutDeviceInfo
{
    string Guid { get; }
    string Description { get; }
}

/// <summary>An audio output; also the shape of those entries in the data file.</summary>
public class HorizonAudioOutDeviceInfo : IHorizonAudioOutDeviceInfo
{
    public string Guid { get; set; }
    public string Description { get; set; }
}

public interface IHorizonPrinterInfo
{
    string Name { get; }
    bool IsDefault { get; }
    bool IsSelected { get; }
}

/// <summary>A printer; also the shape of those entries in the data file.</summary>
public class HorizonPrinterInfo : IHorizonPrinterInfo
{
    public string Name { get; set; }
    public bool IsDefault { get; set; }
    public bool IsSelected { get; set; }
}

public class HorizonProtocolSwitchInfo
{
    public string launchItemId;
    public HorizonProtocol existingProtocol;
}

public class HorizonLaunchRetryInfo
{
    public string launchItemId;
    public uint retryTimeoutSeconds;
}

public class HorizonBrokerTimeoutWarningInfo
{
    public int warningTimeSeconds;
    public string warningMessage;
}

public interface IHorizonSecondaryConnection
{
    bool Proceed();
}

public class HorizonCertificateErrorInfo(string url, HorizonCertificateErrorCode errorCode, string errorMessage,
    X509Certificate2Collection certificates, IHorizonSecondaryConnection connection)
{
    public string Url { get; } = url;
    public HorizonCertificateErrorCode ErrorCode { get; } = errorCode;
    public string ErrorMessage { get; } = errorMessage;
    public X509Certificate2Collection Certificates { get; } = certificates;
    public IHorizonSecondaryConnection Connection { get; } = connection;
}

public class HorizonSessionTrueSSOUnlock
{
    public string name;
    public string session;
    public SecureString token;
}

public class HorizonLaunchRequest
{
    public string launchItemId;
    public HorizonDesktopLayout launchLayout;
    public HorizonProtocol launchProtocol;
    public SecureString samlArtifact;
}

public struct HorizonWebrtcSharingResult
{
    public HorizonWebrtcSharingPerm permission;
    public string token;
}

public class HorizonShortcuts
{
    public HorizonShortcuts(IEnumerable<string> shortcuts)
    {
        Items = shortcuts?.ToList() ?? [];
    }

    /// <summary>The names of the shortcuts.</summary>
    public IList<string> Items { get; }
}

public class HorizonAppExtension
{
    public string ApplicationId { get; set; }
    public string ApplicationName { get; set; }
    public Dictionary<string, string> Extensions { get; } = [];
}

/// <summary>File associations keyed by application id.</summary>
public class HorizonAppExtensions : Dictionary<string, HorizonAppExtension>
{
}

public class HorizonFolderRedirectionItem(string folderPath)
{
    public string FolderPath { get; } = folderPath;
}

public class HorizonFolderRedirectionSetting
{
    public bool AllowAccessRemovable { get; set; }
    public List<HorizonFolderRedirectionItem> FolderRedirectionList { get; } = [];
}

public interface IHorizonInstallationInfo
{
    bool UpToDate { get; }
    string Id { get; }
    string InstalledVersion { get; }
}

public interface IHorizonInstallationFileInfo
{
    bool UpToDate { get; }
    string Id { get; }
    string Version { get; }
    string InstalledVersion { get; }
    string Name { get; }
    HorizonInstallFileFlag CodeInstallFlag { get; }
}

/// <summary>A view of one of the broker's files to install.</summary>
internal class HorizonInstallationFileInfo(StandInFile file) : IHorizonInstallationFileInfo, IHorizonInstallationInfo
{
    public bool UpToDate => file.InstalledVersion == file.Version;
    public string Id => file.Id;
    public string Version => file.Version;
    public string InstalledVersion => file.InstalledVersion;
    public string Name => file.Name;
    public HorizonInstallFileFlag CodeInstallFlag => file.Flag;
}

public interface IHorizonAuthentication
{
    HorizonAuthType AuthType { get; }
    HorizonAuthenticationParameters Parameters { get; }
    string Error { get; }
    bool IsReAuthentication { get; }
    bool HasPartnerAppCredential { get; }
}

/// <summary>One authentication step the broker asks for.</summary>
public class HorizonAuthentication : IHorizonAuthentication
{
    public HorizonAuthType AuthType { get; init; }
    public HorizonAuthenticationParameters Parameters { get; } = new();
    public string Error { get; init; }
    public bool IsReAuthentication { get; init; }
    public bool HasPartnerAppCredential { get; init; }
}

/// <summary>The values a step carries (e.g. "UserName", "Domains", "Disclaimer").</summary>
public class HorizonAuthenticationParameters : IEnumerable<KeyValuePair<string, object>>
{
    private readonly Dictionary<string, object> values = [];

    public object this[string key] => values[key];

    public int Count => values.Count;

    public IEnumerable<string> Keys => values.Keys;

    public bool ContainsKey(string key) => values.ContainsKey(key);

    public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default;

    public bool TryGetValue<T>(string key, out T value)
    {
        if (values.TryGetValue(key, out var raw) && raw is T typed)
        {
            value = typed;
            return true;
        }

        value = default;
        return false;
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => values.GetEnumerator();

    public IEnumerator GetNonGenericEnumerator() => values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetNonGenericEnumerator();

    public void Add(string key, object value) => values.Add(key, value);

    public bool Remove(string key) => values.Remove(key);

    public void Clear() => values.Clear();
}
