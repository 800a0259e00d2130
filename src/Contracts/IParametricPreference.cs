/*
 * Read-only bundle of launch parameters for a server connection: the server address, sign-in
 * values, the launch target and its layout, and USB and session options. Every member is get-only
 * except ClearSensitiveInfo, the single method. Options are bool? or nullable enums, so an absent
 * value can be told apart from an explicit false or a zero enum value. The members that carry
 * secrets (Ota, SAMLart, Password, SmartCardPIN, RefreshToken) are SecureString rather than
 * string.
 */
using System.Security;

namespace EvteTo.Horizon.Client.Contracts
{
    public interface IParametricPreference
    {
        ParametricType ParametricType { get; }
        bool IsStartup { get; }
        string Error { get; }
        ExitCode? ExitCode { get; }
        bool Succeed { get; }
        string ServerURL { get; }
        /// <summary>
        /// Typed as Uri, unlike the string ServerURL above; the two are separate members and need
        /// not hold the same value.
        /// </summary>
        Uri EffectiveServerURL { get; }
        bool? Unattended { get; }
        bool? UnauthenticatedAccess { get; }
        bool? LoginAsCurrentUser { get; }
        bool? LaunchMinimized { get; }
        bool? NonInteractive { get; }
        bool? InstallShortcutsThenQuit { get; }
        bool? HideClientAfterLaunchSession { get; }
        string Entitlement { get; }
        RemoteProtocol? AppProtocol { get; }
        RemoteProtocol? DesktopProtocol { get; }
        DesktopLayout? DesktopLayout { get; }
        DesktopSize? DesktopSize { get; }
        /// <summary>
        /// Monitor indices, in the same IList&lt;int&gt; shape that IMonitorService.CalcDisplaySize
        /// and ValidateMonitors take.
        /// </summary>
        IList<int> Monitors { get; }
        ApplicationReconnectBehavior? AppReconnectBehavior { get; }
        string IDPUrl { get; }
        string SPID { get; }
        string TitanVersion { get; }
        string TitanBroker { get; }
        string DisplayName { get; }
        SecureString Ota { get; }
        SecureString SAMLart { get; }
        string UnauthenticatedAccessAccount { get; }
        string UserName { get; }
        SecureString Password { get; }
        string DomainName { get; }
        string HorizonId { get; }
        string Mid { get; }
        string UsernameHint { get; }
        SecureString SmartCardPIN { get; }
        bool? SingleAutoConnect { get; }
        bool? AutoConnectUsbOnStartup { get; }
        bool? AutoConnectUsbOnInsert { get; }
        string Url { get; }
        string TokenUserName { get; }
        IList<string> FilePaths { get; }
        string AppCmdLine { get; }
        string SessionGUID { get; }
        string Ticket { get; }
        bool IsShadowSession { get; }
        SecureString RefreshToken { get; }
        bool? NoEvteToAddins { get; }

        void ClearSensitiveInfo();
    }
}
