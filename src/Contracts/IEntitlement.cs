/*
 * One desktop or application the user may launch. It carries the entitlement's identity, launch
 * capabilities such as multi-launch, logoff and reset, protocol and display settings, and USB
 * auto-connect choices. Some members are write-only, and Raw exposes the underlying object as
 * whatever reference type the caller asks for.
 */
using System.Security;

namespace EvteTo.Horizon.Client.Contracts
{
    public interface IEntitlement
    {
        string Id { get; }
        string Name { get; }
        /// <summary>
        /// T is restricted to reference types by the constraint.
        /// </summary>
        T Raw<T>() where T : class;
        /// <summary>
        /// Write-only, like the two tokens below. Callers can hand the entitlement a broker address
        /// and secrets, but this contract gives no way to read them back.
        /// </summary>
        string BrokerUrl { set; }
        SecureString DSpecToken { set; }
        SecureString SamlArtifact { set; }
        bool IsDesktop { get; }
        EntitlementSource Source { get; }
        bool IsCollaboration { get; }
        bool IsApplication { get; }
        bool IsApplicationSession { get; }
        bool HasRemotableAssests { get; }
        bool IsAutoConnect { get; set; }
        bool IsFavorite { get; set; }
        bool AutoConnectUsbOnStartup { get; set; }
        bool AutoConnectUsbOnInsert { get; set; }
        /// <summary>
        /// Each set holds pairs of integers. Because Tuple compares by value, a repeated pair is
        /// kept only once in the HashSet.
        /// </summary>
        void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidpidList);
        void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidpidList);
        bool IsMultiLaunchMode { get; set; }
        bool IsMultiLaunchEnforcedOn { get; }
        bool MultiLaunchChangeAllowed { get; }
        bool CanMultiLaunch { get; }
        bool CanPreLaunch { get; }
        bool CanLogoff { get; }
        bool CanReset { get; }
        bool CanRestart { get; }
        RemoteProtocol Protocol { get; set; }
        RemoteProtocol DefaultProtocol { get; }
        IList<RemoteProtocol> SupportedProtocols { get; }
        DesktopLayout DesktopLayout { get; set; }
        DesktopSize DesktopSize { get; set; }
        IList<int> Monitors { get; set; }
        DesktopSize PreferredRemoteResolution { get; set; }
        DesktopSize RemoteResolution { get; set; }
        int RemoteSystemDPI { get; set; }
        int PreferredRemoteSystemDPI { get; set; }
        string OriginId { get; }
        string SessionId { get; }
        string GetAppPreferredIcon();
        string GetJumpListIconWithPath();
        bool CreateDesktopShortcut();
        bool CreateStartMenuShortcut();
        void AddRedirectUrl(string redirectUrl);
        void SetFilePathList(IList<string> filePaths);
        void SetAppCommandLine(string appCmdLine);
    }
}
