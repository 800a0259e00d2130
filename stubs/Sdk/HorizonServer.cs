// Stand-in for the vendor's client engine SDK (one broker connection) and the broker behind it: a plain stand-in, not the real thing.
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace EvteTo.Horizon.Client.SDK;

public interface IHorizonServer
{
    string WorkspaceOneHostname { get; set; }
    string Guid { get; set; }
    string EffectiveUrl { get; }
    bool AnonymousLoginEnabled { get; set; }
    bool AllowFallBackToNTLM { get; set; }
    bool AlwaysUseNTLM { get; set; }
    bool RecursiveUnlockEnabled { get; set; }
    bool ListSmartCardCertsOnly { get; set; }
    bool EnableSmartCardSSO { get; set; }
    bool UsbRedirectionEnabled { get; set; }
    bool TrueSSOUnlockEnabled { get; set; }
    bool TitanEnabled { get; set; }
    bool LoginAsCurrentUserEnabled { get; set; }
    string ClientMachinePrincipal { get; set; }
    string SamlArtifact { get; set; }
    SecureString RefreshToken { get; }
    bool LastLoginAsCurrentUser { get; }
    bool IsWs1Mode { get; }
    bool IsAnonymousAuthenticated { get; }
    bool IsSamlAuthenticated { get; }
    bool IsLoggedIn { get; }
    bool IsHideServerInfo { get; }
    bool HasPendingLaunch { get; }
    bool IsLaunchingFailed { get; }
    bool IsReauthAvailable { get; }
    string SignedInUser { get; }
    string SignedInUserName { get; }
    List<string> CollaborationSessions { get; set; }
    int PromptTimeBeforeIdleTimeout { get; }

    bool Connect();
    bool Disconnect(bool logout);
    HorizonCertificateState GetCertificateState();
    X509Certificate2Collection GetPeerCertificates();
    IEnumerable<IHorizonEntitlement> GetEntitlements();
    IHorizonEntitlement LookupEntitlement(string idOrName);
    IHorizonEntitlement LookupEntitlementwithPattern(string name, string pattern);
    IHorizonEntitlement RequireEntitlement(string id, string name, HorizonEntitlementType type);
    bool Launch(IHorizonEntitlement entitlement);
    bool PreLaunch(IHorizonEntitlement entitlement);
    void CancelLaunchItemConnect();
    void RetryLaunch();
    bool ResetDesktop(string id);
    bool RestartDesktop(string id);
    bool LogoffDesktop(string id);
    bool LogoffDesktopAndReconnect(string id);
    void ResetAppSession(string id);
    void AuthenticationCanceled();
    bool ContinueAuthentication();
    bool SubmitWindowsPassword(string user, SecureString password, string domain);
    bool SubmitKioskWindowsPassword(string user, SecureString password, string domain);
    bool SubmitWindowsPasswordChange(string user, SecureString oldPassword, SecureString newPassword, SecureString confirm);
    bool SubmitSecurIdPasscode(string user, SecureString passcode);
    bool SubmitSecurIdNextTokencode(SecureString nextTokencode);
    bool SubmitSecurIdPinChange(SecureString newPin, SecureString confirmPin);
    bool SubmitAnonymousLogin(string user);
    bool SubmitSmartCardAuth(SecureString pin, string usernameHint);
    bool SubmitOAuthCode(string code, string tenantDomain, string redirectUri, int version);
    bool SubmitOAuthRefreshToken(SecureString token, string tenantDomain);
    void RevokeOta(SecureString ota);
    bool UnlockSSO();
    void LockSSO();
    void CancelUnlockSSO();
    void UnlockDesktop(string sessionGuid, string ticket, SecureString samlArtifact);
    void RefreshLaunchItemList();
    void DownloadAllIcons();
    bool IsAutoConnectTo(string id);
    void SetAutoConnectTo(string id, bool autoConnect);
    IList<string> GetFavoriteList();
    void SetFavoriteList(List<string> ids);
    string GetUserPreference(string key);
    void SetUserPreference(string key, string value);
    bool StartFileInstallation(IList<string> ids);
    IEnumerable<IHorizonInstallationFileInfo> GetInstallationFileInfo();
    void RequestGetAuthStatus();
    bool IsShortcutsConfigured();
    void InstallShortcutsAsync(HorizonShortcuts previous);
    void UninstallShortcuts(HorizonShortcuts shortcuts);
    void UninstallShortcutsAsync(HorizonShortcuts shortcuts);
    void RegisterAppAssociations(HorizonAppExtensions extensions);
    void RegisterAppAssociationsAsync(HorizonAppExtensions extensions);
    void UnregisterAppAssociations(HorizonAppExtensions extensions);
    void UnregisterAppAssociationsAsync(HorizonAppExtensions extensions);

    HorizonEvent<IHorizonServer> Connecting { get; }
    HorizonEvent<IHorizonServer> Connected { get; }
    HorizonEvent<IHorizonServer> Handoff { get; }
    HorizonEvent<string> ConnectionFailed { get; }
    HorizonEvent<IHorizonAuthentication> AuthenticationRequired { get; }
    HorizonEvent<string> AuthenticationFailed { get; }
    HorizonEvent<IHorizonServer> Authenticating { get; }
    HorizonEvent<IHorizonServer> LoggedIn { get; }
    HorizonEvent<string> BrokerErrorNotAuthenticated { get; }
    HorizonEvent<string> BrokerErrorConfiguration { get; }
    HorizonEvent<string> BrokerErrorKillSession { get; }
    HorizonEvent<string> BrokerErrorNotEntitled { get; }
    HorizonEvent<string> ServerErrorNotInCompliance { get; }
    HorizonEvent<string> ErrorWarning { get; }
    HorizonEvent<string> ErrorGeneral { get; }
    HorizonEvent<IHorizonEntitlement> Launching { get; }
    HorizonEvent<string> LaunchFailed { get; }
    HorizonEvent<string> PrelaunchFailed { get; }
    HorizonEvent<HorizonProtocolSwitchInfo> LaunchSwitchProtocol { get; }
    HorizonEvent<HorizonLaunchRetryInfo> LaunchRetry { get; }
    HorizonEvent<string> Loaded { get; }
    HorizonEvent<IHorizonServer> AllIconsReady { get; }
    HorizonEvent<IHorizonServer> FileInstallInfoAllReady { get; }
    HorizonEvent<IHorizonInstallationInfo> FileInstallDone { get; }
    HorizonEvent<IHorizonServer> FileInstallAllDone { get; }
    HorizonEvent<IHorizonServer> Locked { get; }
    HorizonEvent<IHorizonServer> Unlocking { get; }
    HorizonEvent<IHorizonServer> Unlocked { get; }
    HorizonEvent<IHorizonServer> GetAuthStatusDone { get; }
    HorizonEvent<IHorizonServer> LoggingOut { get; }
    HorizonEvent<IHorizonServer> LoggedOut { get; }
    HorizonEvent<string> LogoutRequired { get; }
    HorizonEvent<IHorizonSession> SessionCreated { get; }
    HorizonEvent<IHorizonSession> SessionConnected { get; }
    HorizonEvent<HorizonSessionTrueSSOUnlock> SessionTrueSSOUnlock { get; }
    HorizonEvent<IHorizonSession> SessionEnded { get; }
    HorizonEvent<IHorizonServer> IdleTimeoutWarning { get; }
    HorizonEvent<IHorizonServer> IdleTimeout { get; }
    HorizonEvent<HorizonBrokerTimeoutWarningInfo> BrokerSessionTimeoutWarning { get; }
    HorizonEvent<string> BrokerSessionTimeout { get; }
    HorizonEvent<HorizonShortcuts> ShortcutsInstalled { get; }
    HorizonEvent<HorizonShortcuts> ShortcutsUninstalled { get; }
    HorizonEvent<IHorizonServer> SmartCardRemoved { get; }
    HorizonEvent<HorizonAppExtensions> AppAssociationRegistered { get; }
    HorizonEvent<HorizonAppExtensions> AppAssociationUnregistered { get; }
    HorizonEvent<HorizonCertificateErrorInfo> CertificateError { get; }
    HorizonEvent<string> TunnelNetworkInterrupted { get; }
    HorizonEvent<string> TunnelSocketError { get; }
    HorizonEvent<string> TunnelDisconnected { get; }
    HorizonEvent<string> TunnelReconnectDisallowed { get; }
    HorizonEvent<string> TunnelGeneralError { get; }
    HorizonEvent<HorizonLaunchRequest> PartnerAppLaunchRequest { get; }
}

/// <summary>
/// A connection to one broker of the stand-in data, found by the URL's host name. It carries out
/// the connect, sign-in, launch and logout flows itself; the events only a broker starts are
/// raised by a caller through their Raise.
/// </summary>
public class HorizonServer : IHorizonServer, IDisposable
{
    private const string LogDomain = "sdk.server";

    // Steps that only need ContinueAuthentication, and steps that never answer a re-authentication.
    private static readonly HorizonAuthType[] continueSteps =
        [HorizonAuthType.Disclaimer, HorizonAuthType.SecurIdWait, HorizonAuthType.AppDef];
    private static readonly HorizonAuthType[] notCredentialSteps =
    [
        .. continueSteps, HorizonAuthType.OAuthRefreshToken, HorizonAuthType.Saml, HorizonAuthType.RsaMsUserPassCode,
        HorizonAuthType.KerberosPass, HorizonAuthType.SecurIdNextCode, HorizonAuthType.SecurIdNewPin
    ];

    private enum Phase { Idle, Certificate, Connected, LoggedIn }

    private readonly Uri uri;
    private StandInBroker broker = new();
    private bool brokerKnown;
    private Phase phase;
    private bool connectCalled;
    private bool disposed;

    // The sign-in in progress: the steps left, who answered so far, and whether it re-authenticates.
    private List<HorizonAuthType> steps;
    private int stepIndex;
    private StandInAccount account;
    private string anonymousUser;
    private bool reauthenticating;
    private bool locked;
    private string issuedToken;

    private readonly List<HorizonEntitlement> entitlements = [];
    private readonly Dictionary<string, HorizonEntitlement> required = [];
    private readonly List<HorizonSession> sessions = [];
    private int pendingLaunches;
    private IHorizonEntitlement lastLaunched;
    private bool iconsReady;
    private X509Certificate2Collection certificates;

    internal HorizonServer(string url)
    {
        Url = url;
        if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile)
        {
            Uri.TryCreate("https://" + url, UriKind.Absolute, out uri);
        }

        Host = uri?.Host ?? url;
    }

    /// <summary>The URL this server was created with.</summary>
    public string Url { get; }

    /// <summary>The broker's host name, which picks its data.</summary>
    public string Host { get; }

    public IReadOnlyList<HorizonSession> Sessions => sessions;

    /// <summary>The file associations registered last.</summary>
    public HorizonAppExtensions AppAssociations { get; private set; } = [];

    // Settings the client pushes in, kept and readable.
    public string WorkspaceOneHostname { get; set; }
    public string Guid { get; set; }
    public bool AnonymousLoginEnabled { get; set; }
    public bool AllowFallBackToNTLM { get; set; }
    public bool AlwaysUseNTLM { get; set; }
    public bool RecursiveUnlockEnabled { get; set; }
    public bool ListSmartCardCertsOnly { get; set; }
    public bool EnableSmartCardSSO { get; set; }
    public bool UsbRedirectionEnabled { get; set; }
    public bool TrueSSOUnlockEnabled { get; set; }
    public bool TitanEnabled { get; set; }
    public bool LoginAsCurrentUserEnabled { get; set; }
    public string ClientMachinePrincipal { get; set; }
    public string SamlArtifact { get; set; }
    public List<string> CollaborationSessions { get; set; }

    // State of the connection and the sign-in.
    public string EffectiveUrl { get; private set; }
    public SecureString RefreshToken { get; private set; }
    public bool LastLoginAsCurrentUser { get; private set; }
    public bool IsAnonymousAuthenticated { get; private set; }
    public bool IsSamlAuthenticated { get; private set; }
    public bool IsLoggedIn => phase == Phase.LoggedIn;
    public bool IsLocked => locked;
    public bool HasPendingLaunch => pendingLaunches > 0;
    public bool IsLaunchingFailed { get; private set; }
    public bool IsReauthAvailable => IsLoggedIn && !IsAnonymousAuthenticated;
    public string SignedInUser { get; private set; }
    public string SignedInUserName { get; private set; }
    public bool IsWs1Mode => broker.WorkspaceOneMode;
    public bool IsHideServerInfo => broker.HideServerInfo;
    public int PromptTimeBeforeIdleTimeout => broker.PromptTimeBeforeIdleTimeout;

    public HorizonEvent<IHorizonServer> Connecting { get; } = new();
    public HorizonEvent<IHorizonServer> Connected { get; } = new();
    public HorizonEvent<IHorizonServer> Handoff { get; } = new();
    public HorizonEvent<string> ConnectionFailed { get; } = new();
    public HorizonEvent<IHorizonAuthentication> AuthenticationRequired { get; } = new();
    public HorizonEvent<string> AuthenticationFailed { get; } = new();
    public HorizonEvent<IHorizonServer> Authenticating { get; } = new();
    public HorizonEvent<IHorizonServer> LoggedIn { get; } = new();
    public HorizonEvent<string> BrokerErrorNotAuthenticated { get; } = new();
    public HorizonEvent<string> BrokerErrorConfiguration { get; } = new();
    public HorizonEvent<string> BrokerErrorKillSession { get; } = new();
    public HorizonEvent<string> BrokerErrorNotEntitled { get; } = new();
    public HorizonEvent<string> ServerErrorNotInCompliance { get; } = new();
    public HorizonEvent<string> ErrorWarning { get; } = new();
    public HorizonEvent<string> ErrorGeneral { get; } = new();
    public HorizonEvent<IHorizonEntitlement> Launching { get; } = new();
    public HorizonEvent<string> LaunchFailed { get; } = new();
    public HorizonEvent<string> PrelaunchFailed { get; } = new();
    public HorizonEvent<HorizonProtocolSwitchInfo> LaunchSwitchProtocol { get; } = new();
    public HorizonEvent<HorizonLaunchRetryInfo> LaunchRetry { get; } = new();
    public HorizonEvent<string> Loaded { get; } = new();
    public HorizonEvent<IHorizonServer> AllIconsReady { get; } = new();
    public HorizonEvent<IHorizonServer> FileInstallInfoAllReady { get; } = new();
    public HorizonEvent<IHorizonInstallationInfo> FileInstallDone { get; } = new();
    public HorizonEvent<IHorizonServer> FileInstallAllDone { get; } = new();
    public HorizonEvent<IHorizonServer> Locked { get; } = new();
    public HorizonEvent<IHorizonServer> Unlocking { get; } = new();
    public HorizonEvent<IHorizonServer> Unlocked { get; } = new();
    public HorizonEvent<IHorizonServer> GetAuthStatusDone { get; } = new();
    public HorizonEvent<IHorizonServer> LoggingOut { get; } = new();
    public HorizonEvent<IHorizonServer> LoggedOut { get; } = new();
    public HorizonEvent<string> LogoutRequired { get; } = new();
    public HorizonEvent<IHorizonSession> SessionCreated { get; } = new();
    public HorizonEvent<IHorizonSession> SessionConnected { get; } = new();
    public HorizonEvent<HorizonSessionTrueSSOUnlock> SessionTrueSSOUnlock { get; } = new();
    public HorizonEvent<IHorizonSession> SessionEnded { get; } = new();
    public HorizonEvent<IHorizonServer> IdleTimeoutWarning { get; } = new();
    public HorizonEvent<IHorizonServer> IdleTimeout { get; } = new();
    public HorizonEvent<HorizonBrokerTimeoutWarningInfo> BrokerSessionTimeoutWarning { get; } = new();
    public HorizonEvent<string> BrokerSessionTimeout { get; } = new();
    public HorizonEvent<HorizonShortcuts> ShortcutsInstalled { get; } = new();
    public HorizonEvent<HorizonShortcuts> ShortcutsUninstalled { get; } = new();
    public HorizonEvent<IHorizonServer> SmartCardRemoved { get; } = new();
    public HorizonEvent<HorizonAppExtensions> AppAssociationRegistered { get; } = new();
    public HorizonEvent<HorizonAppExtensions> AppAssociationUnregistered { get; } = new();
    public HorizonEvent<HorizonCertificateErrorInfo> CertificateError { get; } = new();
    public HorizonEvent<string> TunnelNetworkInterrupted { get; } = new();
    public HorizonEvent<string> TunnelSocketError { get; } = new();
    public HorizonEvent<string> TunnelDisconnected { get; } = new();
    public HorizonEvent<string> TunnelReconnectDisallowed { get; } = new();
    public HorizonEvent<string> TunnelGeneralError { get; } = new();
    public HorizonEvent<HorizonLaunchRequest> PartnerAppLaunchRequest { get; } = new();

    #region Connect and disconnect

    public bool Connect()
    {
        if (disposed || phase != Phase.Idle)
        {
            return false;
        }

        Log(HorizonLogLevel.Info, $"Connecting to host {Host}");
        connectCalled = true;
        var found = StandIn.DataOrEmpty.FindBroker(Host);
        brokerKnown = found != null;
        broker = found ?? new StandInBroker();
        Connecting.Raise(this);

        if (!brokerKnown)
        {
            Log(HorizonLogLevel.Error, $"Host {Host} is unknown");
            ConnectionFailed.Raise($"Unable to connect to {Host}: the host is unknown.");
            return true;
        }

        Guid = broker.Guid ?? Guid;
        if (broker.Certificate != HorizonCertificateState.Valid)
        {
            phase = Phase.Certificate;
            var code = broker.CertificateError ?? broker.Certificate switch
            {
                HorizonCertificateState.SelfSigned => HorizonCertificateErrorCode.SelfSigned,
                HorizonCertificateState.Invalid => HorizonCertificateErrorCode.Untrusted,
                _ => HorizonCertificateErrorCode.Unknown,
            };
            Log(HorizonLogLevel.Warning, $"Certificate of {Host} is not valid: {code}");
            CertificateError.Raise(new HorizonCertificateErrorInfo(BaseUrl, code,
                $"The certificate of {Host} is not trusted ({code}).", GetPeerCertificates(), new SecondaryConnection(this)));
            return true;
        }

        ConnectToBroker();
        return true;
    }

    private string BaseUrl => uri == null ? Url : $"{uri.Scheme}://{uri.Authority}/";

    private void ConnectToBroker()
    {
        phase = Phase.Connected;
        EffectiveUrl = BaseUrl;
        Log(HorizonLogLevel.Info, $"Connected to {EffectiveUrl}");
        Connected.Raise(this);

        account = null;
        anonymousUser = null;
        IsSamlAuthenticated = false;
        steps = AnonymousLoginEnabled && broker.UnauthenticatedAccess
            ? [HorizonAuthType.Anonymous]
            : [.. broker.AuthSteps];
        stepIndex = 0;
        AskOrFinish();
    }

    private sealed class SecondaryConnection(HorizonServer server) : IHorizonSecondaryConnection
    {
        public bool Proceed()
        {
            if (server.disposed || server.phase != Phase.Certificate)
            {
                return false;
            }

            server.Log(HorizonLogLevel.Info, $"Proceeding to {server.Host} despite its certificate");
            server.ConnectToBroker();
            return true;
        }
    }

    public bool Disconnect(bool logout)
    {
        if (disposed || !connectCalled)
        {
            return false;
        }

        Log(HorizonLogLevel.Info, logout ? $"Logging out of {Host}" : $"Disconnecting from {Host}");
        connectCalled = false;
        if (logout && issuedToken != null)
        {
            broker.Tokens.Remove(issuedToken);
            issuedToken = null;
            RefreshToken = null;
        }

        LoggingOut.Raise(this);
        foreach (var session in sessions.ToList())
        {
            session.End(HorizonSessionDisconnectedReason.Normal);
        }

        phase = Phase.Idle;
        steps = null;
        reauthenticating = false;
        locked = false;
        pendingLaunches = 0;
        entitlements.Clear();
        required.Clear();
        IsAnonymousAuthenticated = false;
        SignedInUser = null;
        SignedInUserName = null;
        LoggedOut.Raise(this);
        return true;
    }

    public void Dispose()
    {
        if (disposed)
        {
            return;
        }

        Log(HorizonLogLevel.Debug, $"Disposing the server for {Host}");
        foreach (var session in sessions.ToList())
        {
            session.Dispose();
        }

        disposed = true;
        phase = Phase.Idle;
    }

    public HorizonCertificateState GetCertificateState() =>
        brokerKnown ? broker.Certificate : HorizonCertificateState.Unknown;

    /// <summary>A certificate made for the broker's host name (expired when the data says so).</summary>
    public X509Certificate2Collection GetPeerCertificates()
    {
        if (!brokerKnown)
        {
            return [];
        }

        if (certificates == null)
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest($"CN={Host}", key, HashAlgorithmName.SHA256);
            var now = DateTimeOffset.UtcNow;
            var expired = broker.CertificateError == HorizonCertificateErrorCode.Expired;
            certificates = [request.CreateSelfSigned(expired ? now.AddYears(-2) : now.AddDays(-1),
                expired ? now.AddDays(-1) : now.AddYears(1))];
        }

        return certificates;
    }

    #endregion

    #region Authentication

    private HorizonAuthType? Step => steps != null && stepIndex < steps.Count ? steps[stepIndex] : null;

    private bool At(params HorizonAuthType[] types) => Step is { } step && types.Contains(step);

    private void AskOrFinish(string error = null)
    {
        if (Step is not { } step)
        {
            FinishAuthentication();
            return;
        }

        // At a SAML step the broker takes the artifact the client handed it; without one the step
        // waits for the external web logon.
        if (step == HorizonAuthType.Saml && !string.IsNullOrEmpty(SamlArtifact))
        {
            var artifact = SamlArtifact;
            SamlArtifact = null;
            Submitting();
            var who = broker.Accounts.FirstOrDefault(a => a.SamlArtifact == artifact);
            if (who == null)
            {
                Fail("The SAML artifact is not valid.");
                return;
            }

            IsSamlAuthenticated = true;
            Pass(who);
            return;
        }

        var auth = new HorizonAuthentication
        {
            AuthType = step,
            Error = error,
            IsReAuthentication = reauthenticating,
            HasPartnerAppCredential = HorizonClient.Current().LaunchedByPartnerAPI && !continueSteps.Contains(step),
        };
        var hint = account?.User ?? broker.LastUser;
        switch (step)
        {
            case HorizonAuthType.Disclaimer:
                auth.Parameters.Add("Disclaimer", broker.Disclaimer ?? string.Empty);
                break;
            case HorizonAuthType.Kerberos:
            case HorizonAuthType.KerberosPass:
                var domains = broker.Accounts.Select(a => a.Domain).Where(d => !string.IsNullOrEmpty(d))
                    .Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
                auth.Parameters.Add("UserName", hint);
                auth.Parameters.Add("Domain", broker.Accounts.FirstOrDefault(a => Same(a.User, hint))?.Domain ?? domains.FirstOrDefault());
                auth.Parameters.Add("Domains", domains);
                break;
            case HorizonAuthType.Anonymous:
                auth.Parameters.Add("Accounts", broker.UnauthenticatedAccounts.ToArray());
                break;
            case HorizonAuthType.SmartCard:
            case HorizonAuthType.SmartCardPin:
                auth.Parameters.Add("UserNameHint", hint);
                break;
            case HorizonAuthType.SecurId:
            case HorizonAuthType.SecurIdNextCode:
            case HorizonAuthType.SecurIdNewPin:
                auth.Parameters.Add("UserName", hint);
                break;
        }

        Log(HorizonLogLevel.Info, $"Authentication required: {step}{(reauthenticating ? " (re-authentication)" : string.Empty)}");
        AuthenticationRequired.Raise(auth);
    }

    /// <summary>Starts checking an answer to the current step.</summary>
    private void Submitting() => Authenticating.Raise(this);

    private bool Fail(string error)
    {
        Log(HorizonLogLevel.Warning, $"Authentication failed at {Step}: {error}");
        AuthenticationFailed.Raise(error);
        AskOrFinish(error);
        return true;
    }

    private bool Pass(StandInAccount who)
    {
        if (who != null)
        {
            if (account != null && account != who)
            {
                return Fail("The user does not match the one already given.");
            }

            account = who;
        }

        Log(HorizonLogLevel.Info, $"Authentication step {Step} passed");
        stepIndex++;
        AskOrFinish();
        return true;
    }

    private void FinishAuthentication()
    {
        steps = null;
        if (reauthenticating)
        {
            reauthenticating = false;
            locked = false;
            Log(HorizonLogLevel.Info, $"Unlocked {Host}");
            Unlocked.Raise(this);
            return;
        }

        phase = Phase.LoggedIn;
        IsAnonymousAuthenticated = anonymousUser != null;
        LastLoginAsCurrentUser = false;
        SignedInUserName = anonymousUser ?? account?.User;
        SignedInUser = account == null ? anonymousUser
            : string.IsNullOrEmpty(account.Domain) ? account.User : $"{account.User}@{account.Domain}";
        if (account != null)
        {
            // The broker remembers each refresh token it issues.
            issuedToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(24));
            broker.Tokens[issuedToken] = account;
            RefreshToken = new NetworkCredential(string.Empty, issuedToken).SecurePassword;
            broker.LastUser = account.User;
        }

        entitlements.Clear();
        entitlements.AddRange(broker.Entitlements.Select(e => new HorizonEntitlement(this, e)));
        Log(HorizonLogLevel.Info, $"Logged in to {Host} as {SignedInUserName ?? "(nobody)"}");
        LoggedIn.Raise(this);
        Loaded.Raise(broker.ClientVersionWarning);
    }

    public void AuthenticationCanceled()
    {
        Log(HorizonLogLevel.Info, "Authentication canceled");
        steps = null;
        reauthenticating = false;
    }

    public bool ContinueAuthentication()
    {
        if (!At(continueSteps))
        {
            return false;
        }

        Submitting();
        return Pass(null);
    }

    public bool SubmitWindowsPassword(string user, SecureString password, string domain)
    {
        if (!At(HorizonAuthType.Kerberos))
        {
            return false;
        }

        Submitting();
        var who = FindAccount(user, domain, a => a.Password == Plain(password));
        return who == null ? Fail("Unknown user name or bad password.") : Pass(who);
    }

    public bool SubmitKioskWindowsPassword(string user, SecureString password, string domain) =>
        SubmitWindowsPassword(user, password, domain);

    public bool SubmitWindowsPasswordChange(string user, SecureString oldPassword, SecureString newPassword, SecureString confirm)
    {
        if (!At(HorizonAuthType.KerberosPass))
        {
            return false;
        }

        Submitting();
        var who = FindAccount(user, null, a => a.Password == Plain(oldPassword));
        var changed = Plain(newPassword);
        if (who == null)
        {
            return Fail("Unknown user name or bad password.");
        }

        if (string.IsNullOrEmpty(changed) || changed != Plain(confirm))
        {
            return Fail("The new passwords do not match.");
        }

        who.Password = changed;
        return Pass(who);
    }

    public bool SubmitSecurIdPasscode(string user, SecureString passcode)
    {
        if (!At(HorizonAuthType.SecurId))
        {
            return false;
        }

        Submitting();
        var who = FindAccount(user, null, a => a.Passcode != null && a.Passcode == Plain(passcode));
        if (who == null)
        {
            return Fail("Access denied.");
        }

        if (who.NextTokencode != null)
        {
            steps.Insert(stepIndex + 1, HorizonAuthType.SecurIdNextCode);
        }

        return Pass(who);
    }

    public bool SubmitSecurIdNextTokencode(SecureString nextTokencode)
    {
        if (!At(HorizonAuthType.SecurIdNextCode))
        {
            return false;
        }

        Submitting();
        return account?.NextTokencode != null && account.NextTokencode == Plain(nextTokencode)
            ? Pass(null)
            : Fail("Access denied.");
    }

    public bool SubmitSecurIdPinChange(SecureString newPin, SecureString confirmPin)
    {
        if (!At(HorizonAuthType.SecurIdNewPin))
        {
            return false;
        }

        Submitting();
        var pin = Plain(newPin);
        return !string.IsNullOrEmpty(pin) && pin == Plain(confirmPin) ? Pass(null) : Fail("The PINs do not match.");
    }

    public bool SubmitAnonymousLogin(string user)
    {
        if (!At(HorizonAuthType.Anonymous))
        {
            return false;
        }

        Submitting();
        var allowed = broker.UnauthenticatedAccess && !string.IsNullOrEmpty(user) &&
            (broker.UnauthenticatedAccounts.Count == 0 || broker.UnauthenticatedAccounts.Any(a => Same(a, user)));
        if (!allowed)
        {
            return Fail("Unauthenticated access is denied for this user.");
        }

        anonymousUser = user;
        return Pass(null);
    }

    public bool SubmitSmartCardAuth(SecureString pin, string usernameHint)
    {
        if (!At(HorizonAuthType.SmartCard, HorizonAuthType.SmartCardPin))
        {
            return false;
        }

        Submitting();
        var plain = Plain(pin);
        var who = broker.Accounts.FirstOrDefault(a => a.SmartCardPin != null && a.SmartCardPin == plain &&
            (string.IsNullOrEmpty(usernameHint) || Same(a.User, usernameHint)));
        return who == null ? Fail("The smart card PIN is wrong.") : Pass(who);
    }

    public bool SubmitOAuthCode(string code, string tenantDomain, string redirectUri, int version)
    {
        if (!At(HorizonAuthType.OAuthCode))
        {
            return false;
        }

        Submitting();
        var who = broker.Accounts.FirstOrDefault(a => !string.IsNullOrEmpty(code) && a.OAuthCode == code);
        return who == null ? Fail("The authorization code is not valid.") : Pass(who);
    }

    /// <summary>A token this broker issued signs in at once; none or an unknown one goes on to the next step.</summary>
    public bool SubmitOAuthRefreshToken(SecureString token, string tenantDomain)
    {
        if (!At(HorizonAuthType.OAuthRefreshToken))
        {
            return false;
        }

        Submitting();
        var plain = Plain(token);
        if (plain != null && broker.Tokens.Remove(plain, out var who) && (account == null || account == who))
        {
            Log(HorizonLogLevel.Info, "Refresh token accepted");
            account = who;
            stepIndex = steps.Count;
            AskOrFinish();
            return true;
        }

        Log(HorizonLogLevel.Info, "No valid refresh token; going on to the next step");
        return Pass(null);
    }

    public void RevokeOta(SecureString ota)
    {
        Log(HorizonLogLevel.Debug, "One-time access token revoked");
    }

    public void LockSSO()
    {
        if (!IsLoggedIn || locked)
        {
            return;
        }

        locked = true;
        Log(HorizonLogLevel.Info, $"Locked {Host}");
        Locked.Raise(this);
    }

    /// <summary>False when not locked; else starts a re-authentication and returns true.</summary>
    public bool UnlockSSO()
    {
        if (!locked)
        {
            return false;
        }

        Log(HorizonLogLevel.Info, $"Unlocking {Host}");
        Unlocking.Raise(this);
        reauthenticating = true;
        var step = IsAnonymousAuthenticated
            ? HorizonAuthType.Anonymous
            : broker.AuthSteps.Cast<HorizonAuthType?>().FirstOrDefault(s => !notCredentialSteps.Contains(s.Value));
        steps = step is { } credential ? [credential] : [];
        stepIndex = 0;
        AskOrFinish();
        return true;
    }

    public void CancelUnlockSSO()
    {
        Log(HorizonLogLevel.Info, $"Unlock of {Host} canceled; it stays locked");
        steps = null;
        reauthenticating = false;
    }

    public void UnlockDesktop(string sessionGuid, string ticket, SecureString samlArtifact)
    {
        Log(HorizonLogLevel.Info, $"Unlocking desktop session {sessionGuid}");
    }

    public void RequestGetAuthStatus()
    {
        Log(HorizonLogLevel.Debug, "Getting the authentication status");
        GetAuthStatusDone.Raise(this);
    }

    private StandInAccount FindAccount(string user, string domain, Func<StandInAccount, bool> secret)
    {
        // "DOMAIN\user" and "user@domain" carry their own domain.
        if (user?.Contains('\\') == true)
        {
            domain = user[..user.IndexOf('\\')];
            user = user[(user.IndexOf('\\') + 1)..];
        }
        else if (user?.Contains('@') == true && string.IsNullOrEmpty(domain))
        {
            domain = user[(user.IndexOf('@') + 1)..];
            user = user[..user.IndexOf('@')];
        }

        return broker.Accounts.FirstOrDefault(a => Same(a.User, user) &&
            (string.IsNullOrEmpty(domain) || Same(a.Domain, domain)) && secret(a));
    }

    private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    internal static string Plain(SecureString value) =>
        value == null ? null : new NetworkCredential(string.Empty, value).Password;

    #endregion

    #region Entitlements and launches

    public IEnumerable<IHorizonEntitlement> GetEntitlements() => entitlements.ToList();

    public IHorizonEntitlement LookupEntitlement(string idOrName) =>
        entitlements.FirstOrDefault(e => e.Id == idOrName) ??
        entitlements.FirstOrDefault(e => Same(e.Name, idOrName));

    /// <summary>Compares the name with each entitlement name less the pattern's matches.</summary>
    public IHorizonEntitlement LookupEntitlementwithPattern(string name, string pattern) =>
        entitlements.FirstOrDefault(e => e.Name != null && Same(Regex.Replace(e.Name, pattern ?? string.Empty, string.Empty), name));

    /// <summary>The broker's entitlement with that id, else one made on demand.</summary>
    public IHorizonEntitlement RequireEntitlement(string id, string name, HorizonEntitlementType type)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }

        if (entitlements.FirstOrDefault(e => e.Id == id) is { } known)
        {
            return known;
        }

        if (!required.TryGetValue(id, out var made))
        {
            var kind = type == HorizonEntitlementType.Desktop ? StandInEntitlementKind.Desktop : StandInEntitlementKind.Application;
            made = new HorizonEntitlement(this, id, name, kind);
            required.Add(id, made);
        }

        return made;
    }

    public bool Launch(IHorizonEntitlement entitlement) => StartLaunch(entitlement, false);

    public bool PreLaunch(IHorizonEntitlement entitlement) => StartLaunch(entitlement, true);

    private bool StartLaunch(IHorizonEntitlement entitlement, bool prelaunch)
    {
        var data = broker.Entitlements.FirstOrDefault(e => e.Id == entitlement?.Id);
        var error =
            !IsLoggedIn ? "Not logged in." :
            locked ? "The server is locked." :
            data == null ? $"You are not entitled to '{entitlement?.Name ?? entitlement?.Id}'." :
            prelaunch && !data.CanPreLaunch ? $"'{data.Name}' cannot be prelaunched." :
            null;
        if (error != null)
        {
            IsLaunchingFailed = true;
            Log(HorizonLogLevel.Error, $"Launch failed: {error}");
            LaunchFailed.Raise(error);
            return false;
        }

        IsLaunchingFailed = false;
        lastLaunched = entitlement;
        pendingLaunches++;
        if (data.Kind == StandInEntitlementKind.Desktop && !prelaunch)
        {
            UserState.Preferences["lastUsedDesktop"] = data.Id;
        }

        var session = new HorizonSession(this, entitlement, data, prelaunch);
        sessions.Add(session);
        Log(HorizonLogLevel.Info, $"{(prelaunch ? "Prelaunching" : "Launching")} {entitlement.Name}");
        Launching.Raise(entitlement);
        SessionCreated.Raise(session);
        session.Connecting.Raise(null);
        session.Loading.Raise(null);
        session.Connected.Raise(session);
        SessionConnected.Raise(session, () => pendingLaunches = Math.Max(0, pendingLaunches - 1));
        return true;
    }

    public void CancelLaunchItemConnect()
    {
        Log(HorizonLogLevel.Info, "Launch canceled");
        pendingLaunches = 0;
        IsLaunchingFailed = false;
    }

    public void RetryLaunch()
    {
        if (lastLaunched != null)
        {
            Launch(lastLaunched);
        }
    }

    public bool ResetDesktop(string id) => DesktopAction(id, "Reset", d => d.CanReset);

    public bool RestartDesktop(string id) => DesktopAction(id, "Restart", d => d.CanRestart);

    public bool LogoffDesktop(string id)
    {
        if (!DesktopAction(id, "Log off", d => d.CanLogoff))
        {
            return false;
        }

        EndSessions(s => s.EntitlementId == id);
        return true;
    }

    public bool LogoffDesktopAndReconnect(string id) =>
        LogoffDesktop(id) && Launch(entitlements.First(e => e.Id == id));

    public void ResetAppSession(string id)
    {
        Log(HorizonLogLevel.Info, $"Resetting application session {id}");
        EndSessions(s => s.Id == id || s.EntitlementId == id);
    }

    private bool DesktopAction(string id, string action, Func<StandInEntitlement, bool> allowed)
    {
        var data = IsLoggedIn ? broker.Entitlements.FirstOrDefault(e => e.Id == id) : null;
        var done = data != null && allowed(data);
        Log(done ? HorizonLogLevel.Info : HorizonLogLevel.Warning, $"{action} {id}: {(done ? "done" : "refused")}");
        return done;
    }

    private void EndSessions(Func<HorizonSession, bool> which)
    {
        foreach (var session in sessions.Where(which).ToList())
        {
            session.End(HorizonSessionDisconnectedReason.Normal);
        }
    }

    internal void Remove(HorizonSession session) => sessions.Remove(session);

    internal HorizonSession SessionOf(string entitlementId) => sessions.FirstOrDefault(s => s.EntitlementId == entitlementId);

    public void RefreshLaunchItemList()
    {
        if (IsLoggedIn)
        {
            Log(HorizonLogLevel.Debug, "Launch items refreshed");
            Loaded.Raise(broker.ClientVersionWarning);
        }
    }

    public void DownloadAllIcons()
    {
        Log(HorizonLogLevel.Debug, "Downloading all icons");
        iconsReady = true;
        FileInstallInfoAllReady.Raise(this);
        AllIconsReady.Raise(this);
    }

    /// <summary>Where the entitlement's icon lies once the icons are downloaded.</summary>
    internal string IconPath(string id) =>
        iconsReady ? Path.Combine(Path.GetTempPath(), "standin-icons", Host, id + ".ico") : null;

    #endregion

    #region What the broker keeps per user

    private StandInUserState UserState => broker.UserState(account?.User ?? anonymousUser);

    public bool IsAutoConnectTo(string id) => UserState.AutoConnect.Contains(id);

    public void SetAutoConnectTo(string id, bool autoConnect)
    {
        if (autoConnect)
        {
            UserState.AutoConnect.Add(id);
        }
        else
        {
            UserState.AutoConnect.Remove(id);
        }
    }

    public IList<string> GetFavoriteList() => UserState.Favorites.ToList();

    public void SetFavoriteList(List<string> ids)
    {
        UserState.Favorites.Clear();
        UserState.Favorites.AddRange(ids ?? []);
    }

    internal bool IsFavorite(string id) => UserState.Favorites.Contains(id);

    internal void SetFavorite(string id, bool favorite)
    {
        UserState.Favorites.Remove(id);
        if (favorite)
        {
            UserState.Favorites.Add(id);
        }
    }

    public string GetUserPreference(string key) => UserState.Preferences.GetValueOrDefault(key);

    public void SetUserPreference(string key, string value)
    {
        if (value == null)
        {
            UserState.Preferences.Remove(key);
        }
        else
        {
            UserState.Preferences[key] = value;
        }
    }

    #endregion

    #region Files, shortcuts, file associations

    public IEnumerable<IHorizonInstallationFileInfo> GetInstallationFileInfo() =>
        IsLoggedIn ? broker.Files.Select(f => new HorizonInstallationFileInfo(f)).ToList() : null;

    /// <summary>Installs each known file (its installed version becomes its version).</summary>
    public bool StartFileInstallation(IList<string> ids)
    {
        if (!IsLoggedIn)
        {
            return false;
        }

        var files = (ids ?? []).Select(id => broker.Files.FirstOrDefault(f => f.Id == id)).Where(f => f != null).ToList();
        foreach (var file in files)
        {
            file.InstalledVersion = file.Version;
            Log(HorizonLogLevel.Info, $"Installed {file.Name} {file.Version}");
            FileInstallDone.Raise(new HorizonInstallationFileInfo(file));
        }

        FileInstallAllDone.Raise(this);
        return files.Count > 0;
    }

    public bool IsShortcutsConfigured() => broker.Shortcuts.Count > 0;

    public void InstallShortcutsAsync(HorizonShortcuts previous)
    {
        Log(HorizonLogLevel.Info, $"Installing {broker.Shortcuts.Count} shortcuts");
        ShortcutsInstalled.Raise(new HorizonShortcuts(broker.Shortcuts));
    }

    public void UninstallShortcuts(HorizonShortcuts shortcuts)
    {
        Log(HorizonLogLevel.Info, $"Uninstalling {shortcuts?.Items.Count ?? 0} shortcuts");
        ShortcutsUninstalled.Raise(shortcuts ?? new HorizonShortcuts(null));
    }

    public void UninstallShortcutsAsync(HorizonShortcuts shortcuts) => UninstallShortcuts(shortcuts);

    public void RegisterAppAssociations(HorizonAppExtensions extensions)
    {
        AppAssociations = extensions ?? [];
        Log(HorizonLogLevel.Info, $"Registered file associations of {AppAssociations.Count} applications");
        AppAssociationRegistered.Raise(AppAssociations);
    }

    public void RegisterAppAssociationsAsync(HorizonAppExtensions extensions) => RegisterAppAssociations(extensions);

    public void UnregisterAppAssociations(HorizonAppExtensions extensions)
    {
        AppAssociations = [];
        Log(HorizonLogLevel.Info, "Unregistered file associations");
        AppAssociationUnregistered.Raise(new HorizonAppExtensions());
    }

    public void UnregisterAppAssociationsAsync(HorizonAppExtensions extensions) => UnregisterAppAssociations(extensions);

    #endregion

    private void Log(HorizonLogLevel level, string message) => HorizonLogger.Log(LogDomain, level, message);
}
