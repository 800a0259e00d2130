/*
 * Holds launch settings as plain settable properties so tests can hand IParametricPreference
 * values to launch code. Nullable members left null carry no value, which is distinct from an
 * explicit false or number.
 */
using System.Security;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Tests;

/// <summary>Launch parameters as a deep link or the command line would give them; all unset by default.</summary>
public class LaunchParameters : IParametricPreference
{
    public ParametricType ParametricType { get; set; }
    public bool IsStartup { get; set; }
    public string Error { get; set; }
    public ExitCode? ExitCode { get; set; }
    /// <summary>
    /// The only member with a non-default start value: a new instance reads as succeeded.
    /// </summary>
    public bool Succeed { get; set; } = true;
    public string ServerURL { get; set; }
    public Uri EffectiveServerURL { get; set; }
    public bool? Unattended { get; set; }
    public bool? UnauthenticatedAccess { get; set; }
    public bool? LoginAsCurrentUser { get; set; }
    public bool? LaunchMinimized { get; set; }
    public bool? NonInteractive { get; set; }
    public bool? InstallShortcutsThenQuit { get; set; }
    public bool? HideClientAfterLaunchSession { get; set; }
    /// <summary>
    /// Entitlement id for a link; the portal hand-off test sets it to the launched desktop.
    /// </summary>
    public string Entitlement { get; set; }
    public RemoteProtocol? AppProtocol { get; set; }
    public RemoteProtocol? DesktopProtocol { get; set; }
    public DesktopLayout? DesktopLayout { get; set; }
    public DesktopSize? DesktopSize { get; set; }
    public IList<int> Monitors { get; set; }
    public ApplicationReconnectBehavior? AppReconnectBehavior { get; set; }
    public string IDPUrl { get; set; }
    public string SPID { get; set; }
    /// <summary>
    /// The Titan test sets the version together with DisplayName.
    /// </summary>
    public string TitanVersion { get; set; }
    public string TitanBroker { get; set; }
    public string DisplayName { get; set; }
    public SecureString Ota { get; set; }
    public SecureString SAMLart { get; set; }
    public string UnauthenticatedAccessAccount { get; set; }
    public string UserName { get; set; }
    public SecureString Password { get; set; }
    public string DomainName { get; set; }
    public string HorizonId { get; set; }
    public string Mid { get; set; }
    public string UsernameHint { get; set; }
    public SecureString SmartCardPIN { get; set; }
    public bool? SingleAutoConnect { get; set; }
    public bool? AutoConnectUsbOnStartup { get; set; }
    public bool? AutoConnectUsbOnInsert { get; set; }
    /// <summary>
    /// A redirect URL: on an app link it lands in the entitlement's redirect URLs, on an already
    /// open desktop in that session's.
    /// </summary>
    public string Url { get; set; }
    public string TokenUserName { get; set; }
    public IList<string> FilePaths { get; set; }
    public string AppCmdLine { get; set; }
    public string SessionGUID { get; set; }
    public string Ticket { get; set; }
    /// <summary>
    /// Set together with the ShadowConnect parametric type in the shadow link test.
    /// </summary>
    public bool IsShadowSession { get; set; }
    public SecureString RefreshToken { get; set; }
    public bool? NoEvteToAddins { get; set; }

    /// <summary>
    /// Nulls the four secure credentials in one tuple assignment; other members keep their values.
    /// </summary>
    public void ClearSensitiveInfo() => (SAMLart, Password, SmartCardPIN, Ota) = (null, null, null, null);
}
