/*
 * Keeps the servers and the current one, and declares two groups of members: requests made by the
 * client (Startup, Resolve, RequestConnect, RequestDisconnect, Shutdown and others) and
 * notifications, from AuthenticationRequired onward, that report a server's progress through
 * sign-in, launch, sessions and errors. All notifications but three (AuthenticationRequired,
 * GrabLastLaunchedDesktop, ShowClient) take the IServer they concern, and the error notifications
 * carry their message as a string.
 */
using System.Security;

namespace EvteTo.Horizon.Client.Contracts
{
    public interface IServerService
    {
        /// <summary>
        /// Settable, so callers can replace the current server directly.
        /// </summary>
        IServer Current { get; set; }
        bool IsBackgroundEnforced { get; set; }
        bool IsBackground { get; set; }

        IList<IServer> GetAll();
        void Startup();
        void Cancelled();
        /// <summary>
        /// Returns a bool, and forcibly has no default, so callers must choose.
        /// </summary>
        bool Shutdown(bool forcibly);
        void Uninstall();
        /// <summary>
        /// Resolve maps a Uri to an IServer; Release takes one back.
        /// </summary>
        IServer Resolve(Uri uri);
        void Release(IServer server);
        /// <summary>
        /// The IServerAction argument carries the server, the entitlement action and the launch
        /// parameters together.
        /// </summary>
        bool RequestConnect(IServerAction connectRequest);
        void RequestDisconnect(IServer server, bool signOut = false);
        bool ProcessPendingAction();
        void CancelPendingActions();
        /// <summary>
        /// Same signature as IServer.RequestEntitlementAction.
        /// </summary>
        void RequestEntitlementAction(IEntitlementAction request);
        void DeleteServer(IServer server);

        void AuthenticationRequired(IAuthenticationScreen authenticationScreen);
        void Authenticating(IServer server);
        void OnFileInstallInfoAllReady(IServer server);
        void OnFileInstallDone(IServer server, IInstallationInfo installationInfo);
        void OnFileInstallAllDone(IServer server);
        void LoggedIn(IServer server);
        void EntitlementsUpdated(IServer server);
        void WarnClientVersionRestricted(IServer server, string warning);
        void Connecting(IServer server);
        void Connected(IServer server);
        void Unlocking(IServer server);
        void LoggingOut(IServer server);
        /// <summary>
        /// Carries the logout address as a plain string.
        /// </summary>
        void LogoutRequired(IServer server, string logoutUrl);
        void LoggedOut(IServer server);
        void LaunchFailed(IServer server, string error);
        void PrelaunchFailed(IServer server, string error);
        void NotInComplianceError(IServer server, string error);
        void EntitlementLaunching(IServer server, IEntitlement entitlement);
        void BrowseEntitlement(IServer server, IEntitlement entitlement);
        void ConnectionFailed(IServer server, string error);
        void AuthenticationFailed(IServer server, string error);
        void GeneralError(IServer server, string error);
        void ServerTimedOut(IServer server, string message);
        void SessionConnected(IServer server);
        void AllSessionsEnded(IServer server);
        void NotEntitledError(IServer server, string error);
        void KillSessionError(IServer server, string error);
        void ConfigurationError(IServer server, string error);
        void NotAuthenticatedError(IServer server, string error);
        void Warning(IServer server, string message);
        /// <summary>
        /// An int with no unit stated in this contract.
        /// </summary>
        void IdleTimeoutWarning(IServer server, int promptTimeBeforeTimeout);
        void IdleTimeout(IServer server);
        void TunnelNetworkInterrupted(IServer server, string error);
        void TunnelSocketError(IServer server, string error);
        void TunnelDisconnectAndLogOff(IServer server, string error);
        /// <summary>
        /// canExitClient defaults to true, matching IServer.CancelLaunchItemConnect.
        /// </summary>
        void EntitlementLaunchCancelled(IServer server, bool canExitClient = true);
        /// <summary>
        /// A uint, so the retry timeout can't be negative.
        /// </summary>
        void EntitlementLaunchRetrying(IServer server, string id, uint retryTimeoutSeconds);
        bool Handoff(IServer server, IParametricPreference parametricPreference);
        /// <summary>
        /// Parallels IServer.UnlockDesktop, but takes the ticket as SecureString here and as a
        /// plain string there.
        /// </summary>
        bool TrueSSOUnlock(IServer server, string name, string session, SecureString ticket);
        void GrabLastLaunchedDesktop();
        void ShowClient();
        void GetAuthStatusDone(IServer server);
    }
}
