/*
 * Coordinates the client's broker servers. It keeps one IServer per URI authority and decides
 * whether a connect request runs now, waits, or first needs the current connection dropped. It
 * also turns callbacks from servers into Prism events for the rest of the client. Connect requests
 * and confirmation prompts that arrive before Startup, or that must wait for a logout, go into a
 * FIFO queue, and Startup and LoggedOut drain it one action at a time through
 * ProcessPendingAction. Current is set by Connecting and cleared by LoggedOut or by
 * ConnectionFailed for that server. IsBackground, together with group policy values, decides
 * whether the client hides, shows or publishes ClientQuitEvent when connections end.
 */
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Requests;

namespace EvteTo.Horizon.Client.Models.Services
{
    public class ServerService : IServerService
    {
        private readonly IApplication app;

        private readonly IEventAggregator eventAggregator;

        private readonly IStringLocalizer localizer;

        private readonly ILogger logger;

        private readonly IGroupPolicies groupPolicies;

        private readonly IPreference preference;

        private readonly IProcessIdentity processIdentity;

        private readonly IServerFactory serverFactory;

        /// <summary>
        /// Backing field for IsBackground; it is read directly by the getter, so
        /// IsBackgroundEnforced only takes effect at the next assignment.
        /// </summary>
        private bool isBackground;

        /// <summary>
        /// Set once by Startup and never reset; while false, RequestConnect only enqueues.
        /// </summary>
        private bool isReady;

        /// <summary>
        /// FIFO of deferred work: connect requests waiting for startup or for the current server to
        /// log out, plus compliance and timeout confirmations that must appear after a disconnect.
        /// Each ProcessPendingAction call dequeues at most one entry.
        /// </summary>
        private readonly Queue<IServerAction> pendingActions = new();

        /// <summary>
        /// Cache of server objects keyed by scheme, host and port only, filled lazily by Resolve
        /// and pruned by Release.
        /// </summary>
        private Dictionary<Uri, IServer> servers = new();

        #region Interface

        public IServer Current { get; set; }

        public bool IsBackgroundEnforced { get; set; }

        public bool IsBackground {
            get => isBackground;
            // Enforcement turns every assignment into true. For example, with IsBackgroundEnforced
            // set, assigning false still stores true.
            set => isBackground = IsBackgroundEnforced | value;
        }

        #endregion Interface

        public ServerService(
            IApplication app,
            IEventAggregator eventAggregator,
            IServerFactory serverFactory,
            IProcessIdentity processIdentity,
            IStringLocalizer localizer)
        {
            this.app = app;
            this.logger = app.GetLogger<ServerService>();
            this.groupPolicies = app.Policies;
            this.preference = app.Preference;
            this.eventAggregator = eventAggregator;
            this.serverFactory = serverFactory;
            this.processIdentity = processIdentity;
            this.localizer = localizer;

            // Prism invokes the handler on the UI thread, and the shutdown is always the forcible
            // kind, which also drops queued actions.
            eventAggregator.GetEvent<ShutdownEvent>().Subscribe(() => Shutdown(true), ThreadOption.UIThread);
        }

        /// <summary>
        /// Returns one entry per stored preference server, in preference order. Going through
        /// Resolve creates and caches missing server objects, and a stored null Uri yields a null
        /// entry.
        /// </summary>
        public IList<IServer> GetAll()
        {
            var all = new List<IServer>();
            foreach (var it in preference.Servers)
            {
                var server = Resolve(it.Uri);
                all.Add(server);
            }
            return all;
        }

        public void Startup()
        {
            // Makes Startup run at most once; later calls return before touching policies or the
            // queue.
            if (isReady)
            {
                return;
            }

            isReady = true;
            this.logger.For().Debug("The service is ready to serve.");

            var defaultServer = groupPolicies.DefaultServer;
            // The policy default server is copied into preferences only when it differs from the
            // stored value and is not blank. A blank policy leaves the stored value and server
            // list untouched.
            if (preference.GlobalDefaultServer.Compare(defaultServer) != 0)
            {
                if (!string.IsNullOrWhiteSpace(defaultServer))
                {
                    preference.GlobalDefaultServer = defaultServer;
                    // Example: a policy value "A; B;" splits into "A" and " B" (the trailing empty
                    // entry is dropped). Reversing gives " B", "A", so after trimming B is saved
                    // before A.
                    var serverAddresses = defaultServer.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    Array.Reverse(serverAddresses);
                    foreach (var serverAddress in serverAddresses)
                    {
                        // Entries that BuildHttpsUri cannot turn into a URI are skipped silently
                        // rather than stopping the loop.
                        var uri = serverAddress.Trim().BuildHttpsUri();
                        if (uri != null)
                        {
                            var sp = preference.LoadServer(uri);
                            preference.SaveServer(sp);
                        }
                    }
                }
            }

            // With nothing queued, a logged-out event with a null server is published. Otherwise
            // only the first queued action is run here, and later ones wait for the next
            // ProcessPendingAction call.
            if (!pendingActions.Any())
            {
                eventAggregator.GetEvent<ServerLoggedOutEvent>().Publish(null);
            }
            else
            {
                ProcessPendingAction();
            }

            // When either sharing or file redirection is disabled by policy, app associations are
            // removed for every known server. The async calls are started without being awaited.
            if (groupPolicies.DisableSharing is true || groupPolicies.DisableFileRedirection is true)
            {
                foreach(var server in GetAll())
                {
                    server.UnregisterAppAssociationsAsync();
                }
            }
        }

        /// <summary>
        /// Decides what a cancelled launch means for the client. In the foreground nothing happens.
        /// In the background it logs out when there are no meaningful sessions, or hides the client
        /// again when sessions remain.
        /// </summary>
        public void Cancelled()
        {
            if (!IsBackground)
            {
                logger.For().Info("The client is not in background.");
                return;
            }

            if (Current == null)
            {
                logger.For().Warn("The current server is already invalid.");
                return;
            }

            if (!Current.MeaningfulSessions.Any())
            {
                logger.For().Info("The client is in background with no sessions. Will quit after logged out.");
                // The disconnect leads to LoggedOut, which publishes ClientQuitEvent because
                // IsBackground is true.
                Current.Disconnect();
                return;
            }

            logger.For().Info("The client has meaningful sessions. Will hide client again.");
            eventAggregator.GetEvent<ClientHideEvent>().Publish();
        }

        /// <summary>
        /// Returns true when a quit or a logout has been started, and false when the client stays
        /// running in the background because the current server still has sessions and the shutdown
        /// is not forcible.
        /// </summary>
        public bool Shutdown(bool forcibly)
        {
            // Set first so that the LoggedOut call caused by the disconnects below takes its
            // background branch and quits.
            IsBackground = true;
            if (forcibly)
            {
                logger.For().Info("The client is forcibly shutting down, clear all pending actions...");
                // A forcible shutdown must not be diverted by a queued connect, because LoggedOut
                // only quits when ProcessPendingAction finds nothing to run.
                pendingActions.Clear();
            }
            else
            {
                logger.For().Info("The client is about to shutdown...");
            }

            if (Current == null)
            {
                logger.For().Info("The client has no connection. Will quit immediately.");
                eventAggregator.GetEvent<ClientQuitEvent>().Publish();
            }
            else if (!Current.MeaningfulSessions.Any())
            {
                logger.For().Info("The server {uri} has no session. Will quit after logged out.", Current?.Uri);
                Current.Disconnect();
            }
            else if (forcibly)
            {
                logger.For().Info("The server {uri} has sessions. But will quit forcedly after logged out.", Current?.Uri);
                Current.Disconnect();
            }
            else
            {
                logger.For().Info("The server {uri} has sessions. Will keep the server running in background.", Current?.Uri);
                return false;
            }
            return true;
        }

        public void Uninstall()
        {
            foreach (var server in GetAll())
            {
                server.UnregisterAppAssociations();
                server.UninstallShortcuts();
            }
        }

        /// <summary>
        /// Maps any URI to the cached server for its authority. Two URIs that differ only in path
        /// or query resolve to the same IServer. A null URI returns null without touching the
        /// cache.
        /// </summary>
        public IServer Resolve(Uri uri)
        {
            if (uri == null)
            {
                return null;
            }

            // GetLeftPart(UriPartial.Authority) keeps scheme, host and a non-default port,
            // dropping the path, query and fragment.
            var authority = new Uri(uri.GetLeftPart(UriPartial.Authority));
            // The factory is called only on a cache miss, so repeated resolves for one authority
            // return the same instance.
            var server = servers.ContainsKey(authority) ? servers[authority] : serverFactory.Create(authority);
            if (!servers.ContainsKey(authority))
            {
                servers.Add(authority, server);
            }
            return server;
        }

        public void Release(IServer server)
        {
            // Removes by server.Uri; Resolve stored the entry under the authority-only URI, so the
            // removal hits only when server.Uri has that same form.
            servers.Remove(server.Uri);
        }

        /// <summary>
        /// Returns false only when the request had to wait for Startup. Every other path returns
        /// true, whether it connected, queued behind a disconnect, showed the client or raised an
        /// entitlement request.
        /// </summary>
        public bool RequestConnect(IServerAction connectRequest)
        {
            var server = connectRequest.Server;
            var parametricPreference = connectRequest.ParametricPreference;
            logger.For().Info("Request connection to {server} by {parametricType}",
                server.Uri, parametricPreference?.ParametricType ?? ParametricType.None);

            if (!isReady)
            {
                logger.For().Debug("Enqueue the connection to pending actions due to the service is not ready yet.");
                pendingActions.Enqueue(connectRequest);
                return false;
            }

            if (Current == null)
            {
                logger.For().Info("No existing connection, request connection directly.");
                // The connect and the optional entitlement action are marshalled to the UI thread,
                // so RequestConnect returns before the connection is made.
                app.RunOnUIThread(() =>
                {
                    server.Connect(parametricPreference);
                    if (connectRequest.EntitlementAction != null)
                    {
                        server.RequestEntitlementAction(connectRequest.EntitlementAction);
                    }
                });
                return true;
            }

            // A different server, or the same server with a different user per IsSameUser,
            // requires logging out first. The request is queued, and LoggedOut later runs it
            // through ProcessPendingAction once Current has been cleared.
            if (Current.Uri != server.Uri || !Current.ServerConnection.IsSameUser(connectRequest.ParametricPreference))
            {
                logger.For().Info("It is different connection, " +
                    "request connection after disconnecting the existing.");
                pendingActions.Enqueue(connectRequest);
                app.RunOnUIThread(() => RequestDisconnect(Current, false));
                return true;
            }

            // From here the request targets the already current server, so the entitlement action
            // is handed to it immediately and the remaining checks decide only what the UI does.
            if (connectRequest.EntitlementAction != null)
            {
                server.RequestEntitlementAction(connectRequest.EntitlementAction);
            }

            if (Current.IsLoggedIn is false)
            {
                logger.For().Debug("The server {ServerUri} is not logged in.", Current.Uri);
                ShowClient();
                return true;
            }

            // If entitlements have not arrived yet, nothing else is done here. EntitlementsUpdated
            // publishes EntitlementRequestEvent when they do.
            if (Current.GetEntitlements().Any() is false)
            {
                logger.For().Debug("The entitlements of server {ServerUri} are not received.", Current.Uri);
                return true;
            }

            // A request without an entitlement just brings the window forward, unless IsWs1Mode is
            // set, in which case it still falls through to the entitlement request event.
            if (connectRequest.EntitlementAction == null && server.IsWs1Mode is false)
            {
                logger.For().Debug("Current request does not contain entitlement item, bring main window to foreground.");
                ShowClient();
                return true;
            }

            logger.For().Debug("ServerService.RequestConnect Publish EntitlementRequestEvent.");
            eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(server);
            return true;
        }

        public void RequestDisconnect(IServer server, bool signOut = false)
        {
            eventAggregator.GetEvent<ServerDisconnectRequestEvent>()
                .Publish(new ServerDisconnectRequestEventArgs
                { Server = server, SignOut = signOut });
        }

        /// <summary>
        /// The result is the dequeued action's Invoke result, or false when the queue is empty.
        /// Callers such as LoggedOut therefore cannot tell an empty queue from an action that
        /// returned false.
        /// </summary>
        public bool ProcessPendingAction()
        {
            if (pendingActions.Any())
            {
                logger.For().Debug("Process pending action now.");
                return pendingActions.Dequeue().Invoke();
            }
            else
            {
                logger.For().Debug("Process pending action later.");
                // With no queued action, Current's own entitlement request is processed on the UI
                // thread instead. Current is read when the lambda runs, so nothing happens if it
                // is null by then.
                app.RunOnUIThread(() => Current?.ProcessEntitlementRequest());
                return false;
            }
        }

        /// <summary>
        /// Each queued action's server is asked to drop its entitlement actions before the whole
        /// queue is emptied.
        /// </summary>
        public void CancelPendingActions()
        {
            foreach (var pendingAction in pendingActions)
            {
                pendingAction.Server?.CancelEntitlementActions();
            }
            pendingActions.Clear();
        }

        /// <summary>
        /// Forwards to the current server or drops the request with a warning naming the action
        /// type. Requests are not queued for a later connection.
        /// </summary>
        public void RequestEntitlementAction(IEntitlementAction request)
        {
            if (Current != null)
            {
                Current.RequestEntitlementAction(request);
            }
            else
            {
                logger.For().Warn("Ignore an entitlement action ({action}: {entitlement}) " +
                    "due to the current server is null.", request.GetType().Name, request.Entitlement);
            }
        }

        /// <summary>
        /// Association and shortcut removal are started without awaiting. The preference entry is
        /// removed and the cache entry released before listeners are told that the server list
        /// changed.
        /// </summary>
        public void DeleteServer(IServer server)
        {
            server.UnregisterAppAssociationsAsync();
            server.UninstallShortcutsAsync();
            preference.RemoveServer(server.Uri);
            Release(server);
            eventAggregator.GetEvent<ServersChangedEvent>().Publish();
        }

        public void AuthenticationRequired(IAuthenticationScreen authenticationScreen)
        {
            eventAggregator.GetEvent<ServerAuthenticateEvent>().Publish(authenticationScreen);
            // Only a re-authentication brings the window forward; a first authentication publishes
            // the event without showing the client.
            if (authenticationScreen.IsReAuthentication is true)
            {
                ShowClient();
            }
        }

        public void Authenticating(IServer server)
        {
            eventAggregator.GetEvent<ServerAuthenticatingEvent>()
                .Publish(new ServerAuthenticatingEventArgs { Server = server });
        }

        public void OnFileInstallInfoAllReady(IServer server)
        {
            eventAggregator.GetEvent<FileInstallInfoAllReadyEvent>()
                .Publish(new FileInstallInfoAllReadyEventArgs { Server = server });
        }

        public void OnFileInstallDone(IServer server, IInstallationInfo installationInfo)
        {
            eventAggregator.GetEvent<FileInstallDoneEvent>()
                .Publish(new FileInstallDoneEventArgs { Info = installationInfo, Server = server });
        }

        public void OnFileInstallAllDone(IServer server)
        {
            eventAggregator.GetEvent<FileInstallAllDoneEvent>()
                .Publish(new FileInstallAllDoneEventArgs { Server = server });
        }

        public void LoggedIn(IServer server)
        {
            processIdentity.SetServerConnectionInfo(server);
            eventAggregator.GetEvent<ServerLoggedInEvent>().Publish(server);
        }

        /// <summary>
        /// Three events go out in order: loaded, post-loaded, then the entitlement request. This is
        /// the path that picks up a connect request RequestConnect left waiting for entitlements.
        /// </summary>
        public void EntitlementsUpdated(IServer server)
        {
            processIdentity.SetServerConnectionInfo(server);
            logger.For().Debug("ServerService.EntitlementsUpdated Publish EntitlementLoadedEvent.");
            eventAggregator.GetEvent<EntitlementLoadedEvent>().Publish(server);
            eventAggregator.GetEvent<EntitlementPostLoadedEvent>().Publish(server);
            logger.For().Debug("ServerService.RequestConnect Publish EntitlementRequestEvent.");
            eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(server);
        }

        public void WarnClientVersionRestricted(IServer server, string warning)
        {
            eventAggregator.GetEvent<ClientVersionWarningEvent>()
                .Publish(new ClientVersionWarningEventArgs { Server = server, Title = localizer["WarningMessageTitle.Text"], Warning = warning });
        }

        /// <summary>
        /// Within this class, Connecting is the only method that makes Current non-null, so later
        /// RequestConnect calls compare against this server.
        /// </summary>
        public void Connecting(IServer server)
        {
            Current = server;
            eventAggregator.GetEvent<ServerConnectingEvent>().Publish(server);
        }

        public void Connected(IServer server)
        {
            logger.For().Debug("The server {server} has been connected.", server.Uri);
            processIdentity.SetServerConnectionInfo(server);
            eventAggregator.GetEvent<ServerConnectedEvent>().Publish(server);
        }

        public void Unlocking(IServer server)
        {
            eventAggregator.GetEvent<ServerUnlockingEvent>().Publish(server);
        }

        public void LoggingOut(IServer server)
        {
            logger.For().Debug("The server {uri} is logging out.", server.Uri);
            processIdentity.SetServerConnectionInfo(server);
            eventAggregator.GetEvent<ServerLoggingOutEvent>().Publish(server);
        }

        /// <summary>
        /// A logout URL that BuildUri cannot parse is ignored after logging; otherwise the URL is
        /// opened.
        /// </summary>
        public void LogoutRequired(IServer server, string logoutUrl)
        {
            logger.For().Debug("The server {uri} is going to logout from {logoutUrl}.", server.Uri, logoutUrl);
            var url = logoutUrl.BuildUri();
            if (url == null)
            {
                return;
            }
            url.Open();
        }

        public void LoggedOut(IServer server)
        {
            logger.For().Info("The server {uri} has been logged out.", server?.Uri);
            // Cleared before processing the queue, so a queued connect sees no current server and
            // goes straight to connecting.
            Current = null;
            if (!ProcessPendingAction())
            {
                logger.For().Info("There are no pending actions.");
                // Reached only when ProcessPendingAction returned false. A background client quits
                // rather than showing the logged-out state.
                if (IsBackground)
                {
                    logger.For().Info("The client is in background, will quit immediately.");
                    eventAggregator.GetEvent<ClientQuitEvent>().Publish();
                    return;
                }

                // When the session was started with parametric preferences, or the policy pins a
                // ServerURL, and no AllSessionsDisconnectedBehavior policy is set, the client
                // quits instead of returning to the server list.
                if (server.ParametricPreference != null
                    || !string.IsNullOrWhiteSpace(groupPolicies.ServerURL))
                {
                    if (!groupPolicies.AllSessionsDisconnectedBehavior.HasValue)
                    {
                        logger.For().Info("The server {url} is locked, will quit immediately.", server.Uri);
                        eventAggregator.GetEvent<ClientQuitEvent>().Publish();
                        return;
                    }
                }

                eventAggregator.GetEvent<ServerLoggedOutEvent>().Publish(server);
            }
        }

        public void LaunchFailed(IServer server, string error)
        {
            logger.For().Error("Launch failed: " + error);
            eventAggregator.GetEvent<LaunchFailedEvent>()
                .Publish(new LaunchFailedEventArgs { ErrorMessage = error, Server = server });
        }

        public void PrelaunchFailed(IServer server, string error)
        {
            logger.For().Error("Pre-launch failed: {Error}", error);
            eventAggregator.GetEvent<PrelaunchFailedEvent>()
                .Publish(new PrelaunchFailedEventArgs { ErrorMessage = error, Server = server });
        }

        public void NotInComplianceError(IServer server, string error)
        {
            logger.For().Debug("Compliance check error: " + error);
            // The compliance prompt is queued and the server disconnected, so the prompt is shown
            // by ProcessPendingAction from LoggedOut after logout completes.
            pendingActions.Enqueue(new ServerNotInComplianceConfirm(server, error, eventAggregator));
            server.Disconnect();
        }

        public void EntitlementLaunching(IServer server, IEntitlement entitlement)
        {
            eventAggregator.GetEvent<SessionLaunchingEvent>()
                .Publish(new SessionLaunchingEventArgs { Server = server, Entitlement = entitlement });
        }

        public void BrowseEntitlement(IServer server, IEntitlement entitlement)
        {
            eventAggregator.GetEvent<EntitlementBrowseEvent>()
                .Publish(new EntitlementBrowseEventArgs { Server = server, Entitlement = entitlement.Name });
        }

        public void ConnectionFailed(IServer server, string error)
        {
            logger.For().Error("Connection failed: " + error);
            // Current is cleared only when the failing server is the current one, so a failure
            // reported by another server leaves the active connection in place.
            if (Current == server)
            {
                Current = null;
            }
            eventAggregator.GetEvent<ServerConnetionFailedEvent>()
                .Publish(new ConnectionFailedEventArgs { Server = server, Error = error });
        }

        public void AuthenticationFailed(IServer server, string error)
        {
            logger.For().Error("Authehtication failed: " + error);
            ShowClient();
            eventAggregator.GetEvent<ServerAuthenticationFailedEvent>()
                .Publish(new ServerAuthenticationFailedEventArgs { Server = server, Error = error });
        }

        public void GeneralError(IServer server, string error)
        {
            logger.For().Error("General error: " + error);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>()
                .Publish(new ServerGeneralErrorEventArgs { Server = server, Kind = ErrorTypes.General, Message = error });
        }

        public void ServerTimedOut(IServer server, string message)
        {
            logger.For().Info("The server {uri} has timed out.", server.Uri);
            // With a non-anonymous login that still has a forever session, the broker session ends
            // but that session is kept. Other sessions are disconnected, the client goes to the
            // background and hides, and the timeout prompt is shown right away. Otherwise the
            // prompt waits in the queue until the disconnect finishes logging out.
            if (server.HasMeaningfulForeverSession && !server.IsAnonymousAuthenticated)
            {
                logger.For().Debug("The server has meaningful forever session and is not logged in with anonymous authentication.");
                // This flag makes AllSessionsEnded disconnect the server once the remaining
                // forever session also ends.
                server.BrokerSessionTimedOutWithForeverSessionExisting = true;
                foreach (var session in server.Sessions)
                {
                    if (!session.IsForeverSession)
                    {
                        session.Disconnect();
                    }
                }
                IsBackground = true;
                eventAggregator.GetEvent<ClientHideEvent>().Publish();
                processIdentity?.Stop();
                new BrokerSessionTimeoutConfirm(server, eventAggregator, message).Invoke();
            }
            else
            {
                pendingActions.Enqueue(new BrokerSessionTimeoutConfirm(server, eventAggregator, message));
                server.Disconnect();
            }
        }

        public void SessionConnected(IServer server)
        {
            if (server.HideClientAfterLaunchSession is true)
            {
                logger.For().Info("Hide client after launch session.");
                IsBackground = true;
            }

            if (IsBackground)
            {
                logger.For().Info("Hide client due to it is in background.");
                eventAggregator.GetEvent<ClientHideEvent>().Publish();
            }
            eventAggregator.GetEvent<ShowEntitlementsEvent>().Publish(server);
        }

        public void AllSessionsEnded(IServer server)
        {
            // After a broker timeout that kept a forever session alive, the end of the last
            // session completes the logout.
            if (server.BrokerSessionTimedOutWithForeverSessionExisting)
            {
                server.Disconnect();
            }

            // The AllSessionsDisconnectedBehavior policy applies only to interactive, attended
            // clients that are not in IsWs1Mode and have no DesktopName policy.
            if (app.NonInteractive is false
                && app.Unattended is false
                && server.IsWs1Mode is false
                && string.IsNullOrEmpty(groupPolicies.DesktopName))
            {
                if (groupPolicies.AllSessionsDisconnectedBehavior != null)
                {
                    logger.For().Debug("All sessions are disconnected, "
                        + "client behaves per allSessionsDisconnectedBehavior setting:{setting}.",
                        groupPolicies.AllSessionsDisconnectedBehavior.ToString());
                    // LOGOUT shows the client and logs out. TIMEOUT shows the client but keeps the
                    // login. DISCONNECT forces background mode, which leads to the delayed
                    // disconnect below.
                    if (groupPolicies.AllSessionsDisconnectedBehavior == AllSessionsDisconnectedBehavior.LOGOUT)
                    {
                        IsBackground = false;
                        ShowClient();
                        server.Disconnect();
                        return;
                    }
                    if (groupPolicies.AllSessionsDisconnectedBehavior == AllSessionsDisconnectedBehavior.TIMEOUT)
                    {
                        IsBackground = false;
                        ShowClient();
                        return;
                    }
                    if (groupPolicies.AllSessionsDisconnectedBehavior == AllSessionsDisconnectedBehavior.DISCONNECT)
                    {
                        IsBackground = true;
                    }
                }
            }

            // In the background the server is disconnected after a two-second delay on the UI
            // thread, and only if it is still Current then. The continuation runs only when the
            // delay ran to completion.
            if (IsBackground)
            {
                Task.Delay(2000).ContinueWith((task, args) => app.RunOnUIThread(() =>
                {
                    if (server == Current)
                    {
                        Current?.Disconnect();
                    }
                }, false),
                TaskContinuationOptions.OnlyOnRanToCompletion);
            }
        }

        public void NotEntitledError(IServer server, string error)
        {
            logger.For().Error("BrokerErrorNotEntitled: " + error);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>()
                .Publish(new ServerGeneralErrorEventArgs
                { Server = server, Kind = ErrorTypes.NotEntitled, Message = error, ExitCode = ExitCode.NotEntitled });
        }

        public void KillSessionError(IServer server, string error)
        {
            logger.For().Error("BrokerErrorKillSession: " + error);
            eventAggregator.GetEvent<ServerGeneralWarningEvent>()
                .Publish(new ServerGeneralWarningEventArgs { Server = server, Kind = ErrorTypes.KillSession, Message = error });
        }

        public void ConfigurationError(IServer server, string error)
        {
            logger.For().Error("BrokerErrorConfiguration: " + error);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>()
                .Publish(new ServerGeneralErrorEventArgs { Server = server, Kind = ErrorTypes.Configuration, Message = error });
        }

        public void NotAuthenticatedError(IServer server, string error)
        {
            logger.For().Error("BrokerErrorNotAuthenticated: " + error);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>()
                .Publish(new ServerGeneralErrorEventArgs { Server = server, Kind = ErrorTypes.NotAuthenticated, Message = error });
        }

        public void Warning(IServer server, string message)
        {
            logger.For().Error("{Warning}", message);
            eventAggregator.GetEvent<ServerGeneralWarningEvent>()
                .Publish(new ServerGeneralWarningEventArgs { Server = server, Kind = ErrorTypes.General, Message = message });
        }

        public void IdleTimeoutWarning(IServer server, int promptTimeBeforeTimeout)
        {
            eventAggregator.GetEvent<IdleTimeoutWarningEvent>()
                .Publish(new IdleTimeoutWarningEventArgs
                { Server = server, PromptTimeBeforeIdleTimeout = promptTimeBeforeTimeout });
        }

        public void IdleTimeout(IServer server)
        {
            eventAggregator.GetEvent<IdleTimeoutEvent>().Publish(server);
        }

        public void TunnelNetworkInterrupted(IServer server, string error)
        {
            logger.For().Error("Encountered tunnel error: " + error);
            // The loop runs over a snapshot taken by ToList, so it is unaffected if Disconnect
            // changes server.Sessions.
            foreach (var session in server.Sessions.ToList())
            {
                session.Disconnect();
            }

            // A launch still in progress is reported as a launch failure. Otherwise a tunnel error
            // is published with the accidental-disconnect exit code.
            if (server.HasPendingLaunch)
            {
                LaunchFailed(server, error);
            }
            else
            {
                eventAggregator.GetEvent<ServerGeneralErrorEvent>()
                    .Publish(new ServerGeneralErrorEventArgs
                    {
                        Server = server,
                        Kind = ErrorTypes.Tunnel,
                        Message = error,
                        ExitCode = ExitCode.TunnelAccidentalDisconnect
                    });
            }
        }

        /// <summary>
        /// Same session teardown as TunnelNetworkInterrupted, but it always publishes a tunnel
        /// error with the failed-to-connect exit code and never a launch failure.
        /// </summary>
        public void TunnelSocketError(IServer server, string error)
        {
            logger.For().Error("Encountered tunnel error: " + error);
            server.Sessions.ToList().ForEach(session => session.Disconnect());
            eventAggregator.GetEvent<ServerGeneralErrorEvent>()
                .Publish(new ServerGeneralErrorEventArgs
                {
                    Server = server,
                    Kind = ErrorTypes.Tunnel,
                    Message = error,
                    ExitCode = ExitCode.TunnelFailedToConnect
                });
        }

        /// <summary>
        /// Publishes the accidental-disconnect tunnel error without disconnecting any sessions.
        /// </summary>
        public void TunnelDisconnectAndLogOff(IServer server, string error)
        {
            logger.For().Error("Encountered tunnel error: " + error);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>()
                .Publish(new ServerGeneralErrorEventArgs
                {
                    Server = server,
                    Kind = ErrorTypes.Tunnel,
                    Message = error,
                    ExitCode = ExitCode.TunnelAccidentalDisconnect
                });
        }

        /// <summary>
        /// Cancelled runs first, when allowed, so a background client may already be hiding or
        /// logging out before listeners hear of the cancellation.
        /// </summary>
        public void EntitlementLaunchCancelled(IServer server, bool canExitClient = true)
        {
            if (canExitClient)
            {
                Cancelled();
            }
            eventAggregator.GetEvent<EntitlementLaunchCancelledEvent>().Publish(server);
        }

        public void EntitlementLaunchRetrying(IServer server, string id, uint retryTimeoutSeconds)
        {
            eventAggregator.GetEvent<EntitlementLaunchRetryEvent>()
                .Publish(new EntitlementLaunchRetryEventArgs
                {
                    Server = server,
                    EntitlementId = id,
                    RetryTimeoutSeconds = retryTimeoutSeconds
                });
        }

        /// <summary>
        /// Returns true only after the browser has been opened. Missing or invalid
        /// WorkspaceOneHostname, a SAMLart already supplied, or any exception return false.
        /// </summary>
        public bool Handoff(IServer server, IParametricPreference parametricPreference)
        {
            if (string.IsNullOrEmpty(server.WorkspaceOneHostname))
            {
                logger.For().Info("The server is not in Workspace One mode.");
                return false;
            }

            if (parametricPreference?.SAMLart != null)
            {
                logger.For().Info("A SAML is provided for Workspace One: {WorkspaceOne}.", server.WorkspaceOneHostname);
                return false;
            }

            var workspaceOneUri = server.WorkspaceOneHostname.BuildHttpsUri();
            if (workspaceOneUri == null)
            {
                logger.For().Error("Invalid Workspace One hostname: {WorkspaceOne}", server.WorkspaceOneHostname);
                return false;
            }

            try
            {
                var uriBuilder = new UriBuilder(workspaceOneUri);
                // Without an entitlement the bare host URI is opened. With one, the launch path is
                // appended along with spURL (the server authority) and spID, and optional
                // filePath, args, unattended and launchMinimized parameters.
                if (!string.IsNullOrEmpty(parametricPreference?.Entitlement))
                {
                    uriBuilder.AppendPath("SAAS/API/1.0/GET/apps/launch/sp-init/" + parametricPreference.Entitlement);
                    var query = QueryHelpers.AddQueryString("", "spURL", server.Uri.Authority);
                    query = QueryHelpers.AddQueryString(query, "spID", server.ParametricPreference?.SPID ?? "");

                    if (parametricPreference?.FilePaths?.Any() == true)
                    {
                        // Each path is escaped by EscapeDataString and the joined string is
                        // escaped again by AddQueryString. A space therefore ends up as %2520, and
                        // the separating comma as %2C.
                        query = QueryHelpers.AddQueryString(query,
                            "filePath", string.Join(",", parametricPreference.FilePaths.Select(f => Uri.EscapeDataString(f))));
                    }

                    if (parametricPreference?.AppCmdLine != null)
                    {
                        query = QueryHelpers.AddQueryString(query, "args", Uri.EscapeDataString(parametricPreference.AppCmdLine));
                    }

                    if (server.ParametricPreference?.Unattended == true)
                    {
                        query = QueryHelpers.AddQueryString(query, "unattended", "true");
                    }

                    if (server.ParametricPreference?.LaunchMinimized == true)
                    {
                        query = QueryHelpers.AddQueryString(query, "launchMinimized", "true");
                    }

                    uriBuilder.Query = query;
                }
                logger.For().Info("Handing off to {WorkspaceOne}", uriBuilder.Uri);
                uriBuilder.Uri.Open();

                // WorkspaceOneHost is cleared and saved after the browser has been opened.
                server.ServerPreference.WorkspaceOneHost = "";
                preference.SaveServer(server.ServerPreference);

                // When the server is not logged in, a forcible shutdown follows: queued actions
                // are dropped and the client quits or logs out.
                if (server.IsLoggedIn)
                {
                    logger.For().Info("Will not quit client as server is logged in.");
                }
                else
                {
                    Shutdown(true);
                }
                return true;
            }
            catch (Exception e)
            {
                logger.For().Exception(e, "Failed to handoff for Workspace One mode.");
            }
            return false;
        }

        /// <summary>
        /// Builds an unlock URL on IDPUrl and wraps it as the dest parameter of a login URL that
        /// forces new authentication. It opens that login URL and returns true, or returns false
        /// when IDPUrl is empty or building or opening the URL throws.
        /// </summary>
        public bool TrueSSOUnlock(IServer server, string name, string session, System.Security.SecureString ticket)
        {
            if (string.IsNullOrEmpty(server.ParametricPreference?.IDPUrl))
            {
                logger.For().Info("The server is unable to unlock session from IDP.");
                return false;
            }

            try
            {
                // Path is assigned rather than appended, so any path already in IDPUrl is
                // replaced. The secure ticket is converted to plain text and placed in the query.
                var unlockUri = new UriBuilder(server.ParametricPreference.IDPUrl)
                {
                    Path = "/SAAS/API/1.0/GET/apps/launch/sp-init/" + name,
                    Query = QueryHelpers.AddQueryString("", new Dictionary<string, string>
                    {
                        { "spID", server.ParametricPreference?.SPID ?? "" },
                        { "action", "unlock" },
                        { "sessionGUID", session },
                        { "ticket", ticket.ToPlainString() }
                    })
                };

                // The complete unlock URI, query included, becomes a single dest value, which
                // AddQueryString escapes as a whole.
                var uriBuilder = new UriBuilder(server.ParametricPreference.IDPUrl)
                {
                    Path = "/SAAS/auth/login",
                    Query = QueryHelpers.AddQueryString("", new Dictionary<string, string>
                    {
                        { "forceNewAuthentication", "true" },
                        { "dest", unlockUri.Uri.ToString() }
                    })
                };
                logger.For().Info("Handing off to {WorkspaceOne} to unlock {Session}", server.ParametricPreference.IDPUrl, session);
                uriBuilder.Uri.Open(false);
                return true;
            }
            catch (Exception e)
            {
                logger.For().Exception(e, "Failed to handoff to Workspace One for unlocking.");
            }
            return false;
        }

        public void GrabLastLaunchedDesktop()
        {
            // Picks the last desktop session that is not a collaboration session, in Sessions
            // order. No current server, no sessions or no match means nothing happens.
            var session = Current?.Sessions?
                .Where(s => s.IsDesktop && !s.IsCollaboration)?
                .LastOrDefault();
            if (session != null)
            {
                session.SwitchTo();
                session.RequestGrab(300);
            }
        }

        public void ShowClient()
        {
            eventAggregator.GetEvent<ClientShowEvent>().Publish();
        }

        public void GetAuthStatusDone(IServer server)
        {
            eventAggregator.GetEvent<GetAuthStatusDoneEvent>().Publish(server);
        }
    }
}
