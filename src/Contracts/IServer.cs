/*
 * Contract for one server as the client sees it: its identity (name, Uri, peer certificates, trust
 * state), the preference objects it reads, its sessions and entitlements, and the operations for
 * connecting, authenticating, launching, resetting and disconnecting. The three preference members
 * tie it to the user's settings (IPreference), its own saved entry (IServerPreference) and the
 * launch parameters (IParametricPreference). Operations return a bool or nothing, and
 * IServerService declares matching notifications that take the IServer they concern.
 */
using System.Security;
using System.Security.Cryptography.X509Certificates;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Contracts
{
    public interface IServer
    {
        /// <summary>
        /// A mutable List, unlike the IEnumerable views below; LookupSession finds one entry by id.
        /// </summary>
        List<ISession> Sessions { get; }
        string Name { get; }
        string Description { get; set; }
        Uri Uri { get; }
        CertificateState ServerTrustState { get; }
        IServerConnection ServerConnection { get; }
        IServerPreference ServerPreference { get; }
        IPreference Preference { get; }
        IParametricPreference ParametricPreference { get; }
        X509Certificate2Collection PeerCertificates { get; }

        /// <summary>
        /// The parameter defaults to null, so a plain Connect() passes no launch parameters.
        /// </summary>
        bool Connect(IParametricPreference parametricPreference = null);

        /// <summary>
        /// ISession has IsMeaningful, IsForeverSession and IsMultiLaunchMode flags matching these
        /// names; this contract does not fix how the views are built.
        /// </summary>
        IEnumerable<ISession> MeaningfulSessions { get; }
        bool HasMeaningfulNonForeverAppSession { get; }
        IEnumerable<ISession> SessionsToForceLogoffAfterDisconnection { get; }
        bool HasMeaningfulForeverSession { get; }
        bool BrokerSessionTimedOutWithForeverSessionExisting { get; set; }
        /// <summary>
        /// Yields IEntitlement, not ISession, unlike the neighbouring session views.
        /// </summary>
        IEnumerable<IEntitlement> MeaningfulApplicationSessions { get; }
        IEnumerable<ISession> MultiLaunchSessions { get; }

        IList<IEntitlement> GetEntitlements();
        /// <summary>
        /// One string may be either an id or a name; LookupEntitlementwithPattern adds a pattern
        /// argument.
        /// </summary>
        IEntitlement LookupEntitlement(string idOrName);
        IEntitlement LookupEntitlementwithPattern(string name, string pattern);
        /// <summary>
        /// Takes id, name and EntitlementType together, where the lookups take only strings.
        /// </summary>
        IEntitlement RequireEntitlement(string id, string name, EntitlementType type);
        ISession LookupSession(string id);

        bool IsAnonymousAuthenticated { get; }
        /// <summary>
        /// Same SecureString type as IParametricPreference.SAMLart.
        /// </summary>
        SecureString SamlArtifact { get; set; }
        bool IsWS1Access { get; }
        bool IsSamlAuthenticated { get; }
        bool IsLoggedIn { get; }
        bool IsHideServerInfo { get; }
        bool EnforcedLaunchEnabled { get; set; }
        bool HasPendingLaunch { get; }
        bool IsLaunchingFailed { get; }
        string WorkspaceOneHostname { get; }
        bool IsPreLaunchAllowed { get; }
        bool SingleAutoConnectEnabled { get; }
        bool GetStuffBackConfirmed { get; set; }
        ApplicationReconnectBehavior AppReconnectBehavior { get; }
        bool IsWs1Mode { get; }
        bool IsReauthAvailable { get; }
        string SignedInUPN { get; }
        string SignedInUserName { get; }
        bool HasDesktopSession { get; }

        IList<string> GetFavoriteList();
        void SetFavoriteList(IList<string> favoriteList);

        /// <summary>
        /// Nullable, and RemoteProtocol also has an INVALID member, so null and INVALID are two
        /// distinct states a caller can meet.
        /// </summary>
        RemoteProtocol? GlobalPreferredProtocol { get; set; }
        string LastUsedViewType { get; set; }
        string LastUsedDesktop { get; }
        bool HideClientAfterLaunchSession { get; }

        /// <summary>
        /// Pairs with GetInstallationFileInfo and the IServerService OnFileInstall notifications.
        /// </summary>
        bool StartFileInstallation(IList<string> ids);
        /// <summary>
        /// signOut defaults to false, as in IServerService.RequestDisconnect.
        /// </summary>
        bool Disconnect(bool signOut = false);
        void GetStuffBack();
        bool RequestLaunch(IEntitlement entitlement, IParametricPreference parametricPreference);
        bool Launch(IEntitlement entitlement);
        bool RequestPreLaunch(IEntitlement entitlement);
        /// <summary>
        /// canExitClient defaults to true, as in IServerService.EntitlementLaunchCancelled.
        /// </summary>
        void CancelLaunchItemConnect(bool canExitClient = true);
        void RetryLaunch();
        /// <summary>
        /// These four each take an entitlement id string and return a bool.
        /// </summary>
        bool ResetDesktop(string entitlementId);
        bool RestartDesktop(string entitlementId);
        bool LogoffDesktop(string entitlementId);
        bool LogoffDesktopAndReconnect(string entitlementId);

        void AuthenticationCanceled();
        bool ContinueAuthentication();
        /// <summary>
        /// Secrets are passed as SecureString, user and domain names as plain strings.
        /// </summary>
        bool SubmitKioskWindowsPassword(string user, SecureString password, string domain);
        bool SubmitWindowsPassword(string user, SecureString password, string domain);
        bool SubmitWindowsPasswordChange(string user, SecureString oldPassword, SecureString newPassword,
            SecureString confirm);
        bool SubmitSecurIdPasscode(string user, SecureString passcode);
        bool SubmitSecurIdNextTokencode(SecureString nextTokencode);
        bool SubmitSecurIdPinChange(SecureString newPin, SecureString confirmPin);
        bool SubmitAnonymousLogin(string user);
        bool SubmitSmartCardAuth(SecureString pin, string usernameHint);
        /// <summary>
        /// The version is a plain int; this contract gives it no range.
        /// </summary>
        bool SubmitOAuthCode(string code, string tenantDomain, string redirectUri, int version);
        bool SubmitOAuthRefreshToken(SecureString token, string tenantDomain);
        /// <summary>
        /// Same SecureString type as IParametricPreference.Ota.
        /// </summary>
        void RevokeOta(SecureString ota);

        /// <summary>
        /// Same signature as IServerService.RequestEntitlementAction.
        /// </summary>
        void RequestEntitlementAction(IEntitlementAction request);
        void CancelEntitlementActions();
        void ProcessEntitlementRequest();

        bool IsAutoConnectTo(string id);
        void SetAutoConnect(string id, bool autoConnect);

        bool IsShortcutsConfigured();
        void InstallShortcuts();
        void UninstallShortcuts();
        /// <summary>
        /// The Async variants return void, so callers get no completion signal from this contract.
        /// </summary>
        void UninstallShortcutsAsync();
        void UserConfirmedShortcutsInstall(bool allowed);
        void RegisterAppAssociations();
        void RegisterAppAssociationsAsync();
        void UnregisterAppAssociations();
        void UnregisterAppAssociationsAsync();

        void RequestRefreshLaunchItemList(bool forcibly);
        void RefreshLaunchItemList();
        void ResetAllApplicationSessions();
        void ResetAppSession(string id);
        bool ShouldShowResumptionPrompt();
        /// <summary>
        /// A bool?, so the call has three cases: true, false and null.
        /// </summary>
        void CancelLogin(bool? isReAuthentication);
        void ProceedToConnection(ISecondaryConnection secondaryConnection);
        void UnlockDesktop(string session, string ticket, SecureString secret);

        /// <summary>
        /// Shadow sessions are tracked by session id string; IParametricPreference.IsShadowSession
        /// and ParametricType.ShadowConnect use the same term.
        /// </summary>
        void AddShadowSession(string sessionId);
        void RemoveShadowSession(string sessionId);
        bool ContainsShadowSession(string sessionId);

        /// <summary>
        /// Returns nothing; IServerService.GetAuthStatusDone(IServer) is the matching notification.
        /// </summary>
        void RequestGetAuthStatus();
        IList<IInstallationFileInfo> GetInstallationFileInfo();
    }
}
