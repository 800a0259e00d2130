/*
 * Represents one remote server for one URI: it loads the saved per-server preference, lazily
 * builds an IHorizonServer through a factory, and turns that object's events into calls on
 * IServerService and Prism events on the event aggregator. Connect merges group policies,
 * parametric launch options and user preferences into the SDK object's settings before connecting.
 * The event handlers then persist login details, track sessions, and drive the resumption monitor
 * and the shortcut emitter. Launches resolve protocol, layout, monitor and USB settings in
 * PrepareLaunch, then either launch directly or, while SSO is locked, queue a high-priority
 * request on the entitlement action scheduler. Disconnect detaches the tunnel handlers, resets the
 * per-login state and decides whether the refresh token is kept.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.Models.Emitters;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.Preferences;
using EvteTo.Horizon.Client.SdkExtensions;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
   /// <summary>
   /// State is kept per server object, while the SDK object behind it may be replaced on every
   /// Connect. Most public members go through the HorizonServer property, so reading them can
   /// create the SDK object as a side effect.
   /// </summary>
   public class Server : IServer
   {
      private readonly IAuthenticationScreenFactory authenticationScreenFactory;
      private readonly IEntitlementFactory entitlementFactory;
      private readonly IEventAggregator eventAggregator;
      private readonly IInstallationFileInfoFactory installationFileInfoFactory;
      private readonly IGroupPolicies groupPolicies;
      private readonly ILogger logger;
      private readonly IMonitorService monitorService;
      private readonly IPreference preference;
      /// <summary>
      /// Holds what the user typed during one login (user, domain, RSA user, unattended flag,
      /// HorizonId, Mid). Disconnect replaces it with a new instance, so none of these values carry
      /// over into the next login.
      /// </summary>
      private IServerConnection connection = new ServerConnection();
      private readonly IServerService serverService;
      private readonly ISessionFactory sessionFactory;
      private readonly IHorizonServerFactory horizonServerFactory;
      private readonly IApplicationResumptionMonitorFactory applicationResumptionMonitorFactory;

      /// <summary>
      /// Makes the client-version warning from the Loaded event appear once per connection;
      /// Disconnect clears it so the next connection can warn again.
      /// </summary>
      private bool clientVersionRestrictionWarned;

      private IServerPreference serverPreference;
      private IHorizonServer horizonServer;
      /// <summary>
      /// Created lazily by Sessions; SessionCreated adds to it and SessionEnded removes from it.
      /// </summary>
      private List<ISession> sessions;

      /// <summary>
      /// Created once in the constructor and never recreated in this class. Connect starts it and
      /// Disconnect stops and cancels it. Setting EnforcedLaunchEnabled to false disposes it and
      /// sets it to null, after which every null-conditional call on it does nothing.
      /// </summary>
      private IEntitlementActionScheduler entitlementActionScheduler;
      /// <summary>
      /// Created at most once per login in the LoggedIn handler and used by AllIconsReady to
      /// install shortcuts; Disconnect clears it so the next login can build a new one.
      /// </summary>
      private ShortcutsInstallEmitter shortcutsEmitter;
      /// <summary>
      /// Built on first use in ResetAllApplicationSessions and then reused; its IsInProcess flag
      /// blocks a second reset while one is running.
      /// </summary>
      private ResetApplicationSessionEmitter resetApplicationEmitter;

      private bool enforcedLaunchEnabled = true;
      /// <summary>
      /// Set through the public property and cleared in the LoggedOut handler.
      /// </summary>
      private bool brokerSessionTimedOutWithForeverSessionExisting;

      /// <summary>
      /// Replaced on every login and idle timeout. DeleteResumptionMonitor disposes it on logout,
      /// on the start or cancel resumption events, and before each replacement.
      /// </summary>
      private IApplicationResumptionMonitor resumptionMonitor;

      /// <summary>
      /// Both tokens come from the Connected handler and are disposed in LoggedOut, which ends the
      /// two resumption subscriptions.
      /// </summary>
      private SubscriptionToken startResumToken;
      private SubscriptionToken cancelResumToken;
      /// <summary>
      /// Entitlement ids of shadow sessions; the whole list is pushed to the SDK object's
      /// CollaborationSessions after every add or remove.
      /// </summary>
      private List<string> shadowSessions;
      /// <summary>
      /// Handed to the SDK as plain text by RequestLaunch and then cleared there, so a value set
      /// here serves a single launch.
      /// </summary>
      private SecureString samlArtifact;
      private bool isWS1Access;

      /// <summary>
      /// True from the start of Disconnect until LoggedOut; while it is set, SessionEnded removes
      /// sessions without notifying the server service.
      /// </summary>
      private bool isDisconnecting = false;


      /// <summary>
      /// Only loads the server preference for the URI, so Uri and Name work before any connection.
      /// The SDK object is not built here; that waits for the first read of HorizonServer.
      /// </summary>
      public Server(Uri uri, ILogger logger, IGroupPolicies groupPolicies,
         IPreference preference, IServerService serverService, IMonitorService monitorService,
         IAuthenticationScreenFactory authenticationScreenFactory, ISessionFactory sessionFactory,
         IEntitlementFactory entitlementFactory, IEventAggregator eventAggregator,
         IInstallationFileInfoFactory installationFileInfoFactory,
         IEntitlementActionSchedulerFactory entitlementActionSchedulerFactory,
         IHorizonServerFactory horizonServerFactory,
         IApplicationResumptionMonitorFactory applicationResumptionMonitorFactory)
      {
         this.logger = logger;
         this.installationFileInfoFactory = installationFileInfoFactory;
         this.groupPolicies = groupPolicies;
         this.preference = preference;
         serverPreference = preference.LoadServer(uri);
         this.serverService = serverService;
         this.monitorService = monitorService;
         this.authenticationScreenFactory = authenticationScreenFactory;
         this.sessionFactory = sessionFactory;
         this.entitlementFactory = entitlementFactory;
         this.eventAggregator = eventAggregator;

         // The scheduler is created with this server as its owner. When the factory is null the
         // scheduler stays null, and every later request, start, stop or cancel on it has no
         // effect.
         entitlementActionScheduler =
            entitlementActionSchedulerFactory?.Create(this);

         this.horizonServerFactory = horizonServerFactory;

         this.applicationResumptionMonitorFactory = applicationResumptionMonitorFactory;
      }

      /// <summary>
      /// Allocates the list on first read, so callers never see null even before any session was
      /// created.
      /// </summary>
      public List<ISession> Sessions => sessions ??= new List<ISession>();
      /// <summary>
      /// Uses the URI authority, which is the host plus the port when the port is not the scheme's
      /// default; for example "host:8443" for an https URI on port 8443.
      /// </summary>
      public string Name => Uri.Authority;
      public string Description { get; set; }

      /// <summary>
      /// Taken from the preference loaded in the constructor rather than from the constructor
      /// argument.
      /// </summary>
      public Uri Uri => serverPreference.Uri;

      public CertificateState ServerTrustState => HorizonServer.GetCertificateState().ToCertificateState();
      public IServerConnection ServerConnection => connection;
      public IServerPreference ServerPreference => serverPreference;
      public IPreference Preference => preference;

      public IParametricPreference ParametricPreference { get; private set; }
      /// <summary>
      /// The first read calls CreateHorizonServer, which also attaches every event handler. If the
      /// factory returns null, the field stays null and each later read calls the factory again.
      /// </summary>
      private IHorizonServer HorizonServer => horizonServer ??= CreateHorizonServer();
      public X509Certificate2Collection PeerCertificates => HorizonServer.GetPeerCertificates();

      /// <summary>
      /// Returns false when the server service takes the connection over through a handoff;
      /// otherwise it returns the result of the SDK Connect call. Every SDK setting below is
      /// applied before that call, so the order of the assignments does not matter, but all of them
      /// must precede the last line.
      /// </summary>
      public bool Connect(IParametricPreference parametricPreference = null)
      {
         logger.For().Info("Connecting to {server} by {parametricType}",
             Uri, parametricPreference?.ParametricType ?? ParametricType.None);

         // Started before the handoff check, so it runs even when this server ends up handing the
         // connection off.
         entitlementActionScheduler?.Start();

         ParametricPreference = parametricPreference;
         // WS1 access is inferred solely from a non-empty HorizonId. This flag later stops refresh
         // tokens from being saved in LoggedIn and Disconnect, and makes the refresh-token screen
         // submit no token.
         IsWS1Access = !string.IsNullOrEmpty(this.ParametricPreference?.HorizonId);

         // WS1 Hybrid Logon may login many times.
         // Create new instance for every login.
         if (horizonServer is IDisposable disposable)
         {
            // Only an IDisposable SDK object is replaced. A non-disposable one, or a first connect
            // where the field is still null, keeps or lazily creates the single instance.
            disposable.Dispose();
            // The new instance gets a fresh set of event handlers through CreateHorizonServer.
            horizonServer = CreateHorizonServer();
         }

         // Copied from the saved preference before the handoff check, so a handoff already sees
         // the last known host.
         HorizonServer.WorkspaceOneHostname = serverPreference.WorkspaceOneHost;

         // A true result means the connection is continued elsewhere; nothing below runs and
         // Connect reports false.
         if (serverService.Handoff(this, parametricPreference))
         {
            return false;
         }

         // This is a process-wide client setting, turned on only when the parametric value is
         // exactly true; a null preference or null value turns it off.
         SDK.HorizonClient.Current().NoEvteToAddins = ParametricPreference?.NoEvteToAddins == true;

         ServerConnection.ServerAddress = Uri;
         // Only ever set to true here. A false value needs no reset because Disconnect starts a
         // new connection record.
         if (ParametricPreference?.Unattended == true)
         {
            ServerConnection.Unattended = true;
         }

         logger.LogInformation("Current connection is Unattended? {Unattended}",
            ServerConnection.Unattended);

         // HorizonId and Mid are copied only for a SERVER_LAUNCH parametric connection, and only
         // when present.
         if (ParametricPreference?.ParametricType == ParametricType.SERVER_LAUNCH)
         {
            if (ParametricPreference.HorizonId != null)
            {
               ServerConnection.HorizonId = ParametricPreference.HorizonId;
               logger.LogInformation("Current connection HorizonId is {HorizonId}",
                  ServerConnection.HorizonId);
            }

            if (ParametricPreference.Mid != null)
            {
               ServerConnection.Mid = ParametricPreference.Mid;
               logger.LogInformation("Current connection Mid is {Mid}",
                  ServerConnection.Mid);
            }
         }

         // Policy first, then parametric option, then user preference. For example, an unset
         // policy, a parametric value of true and a preference of false give true.
         HorizonServer.AnonymousLoginEnabled = groupPolicies.UnauthenticatedAccessEnabled ??
                                               parametricPreference?.UnauthenticatedAccess ??
                                               preference.AnonymousLoginEnabled;
         // Null when there is no parametric preference or no artifact in it.
         HorizonServer.SamlArtifact = ParametricPreference?.SAMLart?.ToPlainString();

         if (parametricPreference?.ParametricType == ParametricType.SERVER_LAUNCH)
         {
            // We need to double the control of login as current user: from last user preference and from server url parametric.
            // While only storing login as current user when we're in parametric mode for server.
            HorizonServer.LoginAsCurrentUserEnabled =
               serverPreference.LastLoginAsCurrentUser && preference.LoginAsCurrentUser;

            logger.For().Info("LoginAsCurrentUser: {0}, LastLoginAsCurrentUser: {1}",
               serverPreference.LastLoginAsCurrentUser, preference.LoginAsCurrentUser);
         }
         else
         {
            // Outside SERVER_LAUNCH the parametric value, when present, overrides the user
            // preference completely, even if it is false.
            HorizonServer.LoginAsCurrentUserEnabled =
              parametricPreference?.LoginAsCurrentUser ?? preference.LoginAsCurrentUser;

            logger.For().Info($"LoginAsCurrentUser is {(HorizonServer.LoginAsCurrentUserEnabled ? "enabled" : "disabled")}");
         }

         // Both NTLM options default to off when the policy is unset.
         HorizonServer.AllowFallBackToNTLM = groupPolicies.AllowFallBackToNTLM ?? false;
         // True when CompareNoCase returns 0 for the URI host against any listed server; an unset
         // list gives false.
         HorizonServer.AlwaysUseNTLM =
             groupPolicies.ServersAlwaysUseNTLM?.Any(s => Uri.Host.CompareNoCase(s) == 0) ?? false;
         // Recursive unlock defaults to on when the policy is unset.
         horizonServer.RecursiveUnlockEnabled = groupPolicies.RecursiveUnlockEnabled ?? true;

         if (HorizonServer.LoginAsCurrentUserEnabled)
         {
            // The machine principal is handed over only when login as current user ends up
            // enabled.
            HorizonServer.ClientMachinePrincipal = groupPolicies.ClientMachinePrincipal;
         }

         // SmartCard options
         HorizonServer.ListSmartCardCertsOnly = groupPolicies.ListSmartCardCertsOnly ?? false;
         // Listing only smart-card certificates defaults to off, while smart-card SSO defaults to
         // on.
         HorizonServer.EnableSmartCardSSO = groupPolicies.EnableSmartCardSSO ?? true;

         // Enabled only when the policy reports exactly true; null counts as not installed.
         HorizonServer.UsbRedirectionEnabled = groupPolicies.UsbRedirInstalled == true;
         // Needs the TrueSSO feature not to be disabled and an absolute, well-formed IDPUrl. A
         // missing IDPUrl makes IsWellFormedUriString return false.
         HorizonServer.TrueSSOUnlockEnabled =
             !groupPolicies.IsFeatureDisabled(Features.TrueSSO) &&
             Uri.IsWellFormedUriString(ParametricPreference?.IDPUrl, UriKind.Absolute);

         // Set to true when no TitanVersion was given, whether it is null or empty.
         HorizonServer.TitanEnabled = string.IsNullOrEmpty(ParametricPreference?.TitanVersion);

         // Another process-wide setting. It is on unless the add-ins feature is disabled or plugin
         // updates are explicitly forbidden; an unset AllowPluginUpdate counts as allowed.
         SDK.HorizonClient.Current().CodeDownloadV2Supported = !groupPolicies.IsFeatureDisabled(Features.FeatureAddins) && (groupPolicies.AllowPluginUpdate == null || groupPolicies.AllowPluginUpdate.Value);

         return HorizonServer.Connect();
      }

      /// <summary>
      /// Returns null, with no handlers attached, when there is no factory or the factory yields
      /// null.
      /// </summary>
      private IHorizonServer CreateHorizonServer()
      {
         var horizonServer = horizonServerFactory?.Create(this);

         if (horizonServer is not null)
            AddEventHandlers(horizonServer);

         return horizonServer;
      }

      /// <summary>
      /// Shows the warning unless a policy disables it, and only when a meaningful non-forever app
      /// session exists, or a meaningful forever session exists under anonymous login. For example,
      /// with no policy, no app sessions and a forever session under normal login, the result is
      /// false.
      /// </summary>
      private bool ShouldShowIdleTimeoutWarning()
      {
         bool result = !(groupPolicies.DisableClientIdleTimeOutMessage == true) &&
            (HasMeaningfulNonForeverAppSession || (HasMeaningfulForeverSession && IsAnonymousAuthenticated));

         logger.LogDebug($"Show the session idle timeout warning: {result}");

         return result;
      }

      /// <summary>
      /// Wires every SDK event to this server. Most handlers are lambdas that capture this and the
      /// SDK object, so they cannot be detached individually; only the method-group handlers at the
      /// end can be removed by RemoveEventHandlers.
      /// </summary>
      private void AddEventHandlers(IHorizonServer server)
      {
         server.Connecting.Handler += (s) =>
         {
            serverService.Connecting(this);
         };

         server.Connected.Handler += (s) =>
         {
            // Persists what the connection established: the server GUID, the effective
            // WorkspaceOne host and a secondary HTTPS URI built from the effective URL, then saves
            // them in one call.
            serverPreference.Guid = server.Guid;
            serverPreference.WorkspaceOneHost = server.WorkspaceOneHostname;
            serverPreference.SetSecondaryUri(horizonServer?.EffectiveUrl?.BuildHttpsUri());

            preference.SaveServer(serverPreference);

            // The service is told about the connection before the resumption subscriptions are
            // made.
            serverService.Connected(this);

            // Prism's UIThread option runs both resumption handlers on the UI thread; the handlers
            // react only when the published server is this one.
            startResumToken = eventAggregator.GetEvent<StartAppResumptionEvent>()
               .Subscribe(OnStartAppsResume, ThreadOption.UIThread);

            cancelResumToken = eventAggregator.GetEvent<CancelAppResumptionEvent>()
               .Subscribe(OnCancelAppsResume, ThreadOption.UIThread);
         };

         server.ConnectionFailed.Handler += (error) =>
         {
            serverService.ConnectionFailed(this, error);
         };

         server.Handoff.Handler += (s) =>
         {
            // Stores the host currently reported by the SDK object (not yet saved) before handing
            // the connection off with the current parametric preference.
            serverPreference.WorkspaceOneHost = WorkspaceOneHostname;
            serverService.Handoff(this, ParametricPreference);
         };

         server.AuthenticationFailed.Handler += (error) =>
         {
            serverService.AuthenticationFailed(this, error);
         };

         server.AuthenticationRequired.Handler += (auth) =>
         {
            // A self-signed certificate state marks the server's certificate as valid in the saved
            // preference, so this is persisted as soon as authentication is requested.
            if (server.GetCertificateState() == SDK.HorizonCertificateState.SelfSigned)
            {
               serverPreference.IsValidCertificate = true;
               preference.SaveServer(serverPreference);
            }

            // The RSA user name is remembered only if one was submitted and the policy does not
            // hide the last user name.
            if (ServerConnection.RsaUserName != null)
            {
               if (groupPolicies.DontDisplayLastUserName != true)
               {
                  serverPreference.LastRSAUser = ServerConnection.RsaUserName;
                  preference.SaveServer(serverPreference);
               }
            }

            // The factory picks a screen for the requested authentication; a null screen means
            // nothing is shown and nothing is submitted.
            IAuthenticationScreen screen = authenticationScreenFactory.CreateScreen(this, auth);

            // A refresh-token request is never shown to the user; a token is submitted straight
            // away instead.
            if (screen?.Name == "OAuthRefreshToken")
            {
               if (IsWS1Access)
               {
                  // For WS1 access the stored token is wiped and a null token with a null domain
                  // is submitted.
                  ServerPreference.LastRefreshToken = null;
                  SubmitOAuthRefreshToken(null, null);
               }
               else
               {
                  if (ServerPreference.IsPrivateMode)
                  {
                     // Clear the refresh token stored in ServerPreference.
                     ServerPreference.LastRefreshToken = null;
                  }

                  // Parametric token first, then the stored one, which is already null in private
                  // mode. The domain resolves policy, then parametric, then last saved domain;
                  // SubmitOAuthRefreshToken also records that domain on the connection.
                  SubmitOAuthRefreshToken(ParametricPreference?.RefreshToken ?? ServerPreference.LastRefreshToken,
                     groupPolicies.DomainName ?? ParametricPreference?.DomainName ?? ServerPreference.LastDomain);
               }
            }
            else if (screen != null)
            {
               serverService.AuthenticationRequired(screen);
            }
         };

         server.Authenticating.Handler += (s) =>
         {
            serverService.Authenticating(this);
         };

         server.LoggedIn.Handler += (s) =>
         {
            // The launched entitlement is recorded as a shadow session only for a SERVER_LAUNCH
            // with the shadow flag and a non-empty entitlement.
            if (ParametricPreference?.ParametricType == ParametricType.SERVER_LAUNCH &&
                ParametricPreference.IsShadowSession && !string.IsNullOrEmpty(ParametricPreference.Entitlement))
            {
               AddShadowSession(ParametricPreference.Entitlement);
            }

            // Runs once login succeeded, so parametric secrets are no longer needed.
            ParametricPreference?.ClearSensitiveInfo();

            if (IsWS1Access || ServerPreference.IsPrivateMode)
            {
               // WS1 Horizon launch is temporary, so no refresh token is saved in WS-1 or Private mode.
               ServerPreference.LastRefreshToken = null;
            }
            else
            {
               // Outside WS1 access and private mode, the SDK's current refresh token is kept so
               // the next login can reuse it.
               ServerPreference.LastRefreshToken = HorizonServer.RefreshToken;
            }

            // The user name is remembered only when the policy does not hide the last user name;
            // the domain is always remembered when present.
            if (ServerConnection.UserName != null)
            {
               if (groupPolicies.DontDisplayLastUserName != true)
               {
                  serverPreference.LastUsername = ServerConnection.UserName;
               }
            }

            if (ServerConnection.DomainName != null)
            {
               serverPreference.LastDomain = ServerConnection.DomainName;
            }

            if (ServerConnection.RsaUserName != null)
            {
               if (groupPolicies.DontDisplayLastUserName != true)
               {
                  serverPreference.LastRSAUser = ServerConnection.RsaUserName;
               }
            }

            // Skipped for SERVER_LAUNCH, where Connect reads this remembered value instead of the
            // parametric one, so a parametric login does not overwrite it.
            if (ParametricPreference?.ParametricType != ParametricType.SERVER_LAUNCH)
            {
               serverPreference.LastLoginAsCurrentUser = horizonServer.LastLoginAsCurrentUser;
            }

            // All login details above are written in a single save.
            preference.SaveServer(serverPreference);

            // Each login gets a new resumption monitor; whether it reopens apps automatically
            // follows the computed reconnect behavior.
            DeleteResumptionMonitor();
            resumptionMonitor = applicationResumptionMonitorFactory?.Create(this);
            if (resumptionMonitor != null)
            {
               resumptionMonitor.ShouldAutoOpenApps = (AppReconnectBehavior == ApplicationReconnectBehavior.AutoOpenApps);
            }
            // The service is told about the login only after the monitor exists.
            serverService.LoggedIn(this);

            // Must download icons before installing the shortcuts.
            // The shortcuts are created asynchronously.
            if (ParametricPreference?.Unattended != true && !server.IsWs1Mode && shortcutsEmitter == null)
            {
               // The emitter is made only for attended, non-WS1-mode logins, and only if none
               // exists yet; AllIconsReady later uses it to install shortcuts.
               logger.LogDebug("Create shortcuts emitter for {ServerURL}", Uri);
               shortcutsEmitter = new ShortcutsInstallEmitter(eventAggregator, groupPolicies,
                  ParametricPreference, this, serverService);
            }
            else
            {
               logger.LogDebug("No need to create shortcuts emitter for {ServerURL}", Uri);
            }
         };

         server.BrokerErrorNotAuthenticated.Handler += (error) =>
         {
            serverService.NotAuthenticatedError(this, error);
         };

         server.BrokerErrorConfiguration.Handler += (error) =>
         {
            serverService.ConfigurationError(this, error);
         };

         server.BrokerErrorKillSession.Handler += (error) =>
         {
            serverService.KillSessionError(this, error);
         };

         server.BrokerErrorNotEntitled.Handler += (error) =>
         {
            serverService.NotEntitledError(this, error);
         };

         server.ServerErrorNotInCompliance.Handler += (error) =>
         {
            serverService.NotInComplianceError(this, error);
         };

         server.ErrorWarning.Handler += (error) =>
         {
            serverService.Warning(this, error);
         };

         server.ErrorGeneral.Handler += (error) =>
         {
            serverService.GeneralError(this, error);
         };

         server.Launching.Handler += (entitlement) =>
         {
            serverService.EntitlementLaunching(this, entitlementFactory.Create(this, entitlement));
         };

         server.LaunchFailed.Handler += (error) =>
         {
            serverService.LaunchFailed(this, error);
         };

         server.PrelaunchFailed.Handler += (error) =>
         {
            serverService.PrelaunchFailed(this, error);
         };

         server.LaunchSwitchProtocol.Handler += (protocolSwitchInfo) =>
         {
            // The entitlement is looked up only so the preferred protocol can be logged; the
            // published event carries the id and the existing protocol.
            var entitlement = LookupEntitlement(protocolSwitchInfo.launchItemId);
            logger.LogError("Protocol mismatch for " + protocolSwitchInfo.launchItemId
               + ", existing protocol is " + protocolSwitchInfo.existingProtocol.ToString()
               + ", preferred protocol is " + entitlement.Protocol.ToString());

            eventAggregator.GetEvent<SwitchProtocolEvent>().Publish(
            new SwitchProtocolEventArgs
            {
               Server = this,
               EntitlementId = protocolSwitchInfo.launchItemId,
               ExistingProtocol = protocolSwitchInfo.existingProtocol.ToRemoteProtocol(),
            });
         };

         server.LaunchRetry.Handler += (retryInfo) =>
         {
            // Forwards the entitlement id and the retry timeout in seconds to the service.
            serverService.EntitlementLaunchRetrying(this, retryInfo.launchItemId,
               retryInfo.retryTimeoutSeconds);
         };

         server.Loaded.Handler += (warning) =>
         {
            // Will enumerate installation file info, so cannot move to other event handler.
            server.DownloadAllIcons();

            serverService.EntitlementsUpdated(this);

            // Warns once per connection. For example, a first load with a non-empty warning sets
            // the flag and warns; a later reload with the same text is ignored until Disconnect
            // resets the flag.
            if (!string.IsNullOrEmpty(warning) && !clientVersionRestrictionWarned)
            {
               clientVersionRestrictionWarned = true;
               serverService.WarnClientVersionRestricted(this, warning);
            }
         };

         server.AllIconsReady.Handler += (s) =>
         {
            // Listeners learn that icons are ready before shortcuts are installed and file
            // associations are registered.
            eventAggregator.GetEvent<EntitlementIconsReadyEvent>().Publish(this);

            // Create shortcuts asynchronously.
            shortcutsEmitter?.InstallShortcuts();

            // Returns without registering when sharing or file redirection is disabled, or when
            // the connection is unattended.
            RegisterAppAssociationsAsync();
         };

         server.FileInstallInfoAllReady.Handler += (s) =>
         {
            logger.For().Debug("File installation information ready");
            serverService.OnFileInstallInfoAllReady(this);
         };

         server.FileInstallDone.Handler += (installationInfo) =>
         {
            logger.For().Debug("File installation done");
            serverService.OnFileInstallDone(this, new InstallationInfo(installationInfo));
         };

         server.FileInstallAllDone.Handler += (s) =>
         {
            logger.For().Debug("All file installations done");
            serverService.OnFileInstallAllDone(this);
         };

         server.Locked.Handler += (s) =>
         {
            logger.LogInformation("Disconnect non-forever app sessions after SSO locked.");
            // Only application sessions that are not forever sessions are disconnected. ToList
            // takes a snapshot, so the loop does not enumerate Sessions while disconnecting may
            // change it.
            foreach (ISession session in Sessions.Where(s => s.IsApplication && !s.IsForeverSession).ToList())
            {
               logger.LogInformation("Disconnect {Session}.", session.Id);
               session.Disconnect();
            }
         };

         server.Unlocking.Handler += (s) =>
         {
            serverService.Unlocking(this);
         };

         server.Unlocked.Handler += (s) =>
         {
            // The monitor resumes watching once SSO is unlocked, before the launch item list is
            // refreshed and the unlock is published.
            if (resumptionMonitor != null)
            {
               resumptionMonitor.IsEnabled = true;
            }

            server.RefreshLaunchItemList();

            eventAggregator.GetEvent<ServerUnlockedEvent>().Publish(this);
         };

         server.GetAuthStatusDone.Handler += (s) =>
         {
            serverService.GetAuthStatusDone(this);
         };

         server.LoggingOut.Handler += (s) =>
         {
            serverService.LoggingOut(this);
         };

         server.LogoutRequired.Handler += (url) =>
         {
            serverService.LogoutRequired(this, url);
         };

         server.LoggedOut.Handler += (s) =>
         {
            // Clears the disconnect and timeout flags so the next login starts clean, ends the
            // resumption subscriptions and drops the monitor before telling the service.
            isDisconnecting = false;
            brokerSessionTimedOutWithForeverSessionExisting = false;

            startResumToken?.Dispose();
            cancelResumToken?.Dispose();
            DeleteResumptionMonitor();
            serverService.LoggedOut(this);
         };

         server.SessionCreated.Handler += (s) =>
         {
            // The wrapper is added to Sessions before it connects, so lookups made while it
            // connects already find it.
            var session = sessionFactory.CreateSession(this, s, groupPolicies);
            Sessions.Add(session);
            session.Connect(preference);
         };

         server.SessionConnected.Handler += (s) =>
         {
            serverService.SessionConnected(this);
         };

         server.SessionTrueSSOUnlock.Handler += (SDK.HorizonSessionTrueSSOUnlock args) =>
         {
            serverService.TrueSSOUnlock(this, args.name, args.session, args.token);
         };

         server.SessionEnded.Handler += (s) =>
         {
            // An id that is not in Sessions, or that could not be removed, ends the handler
            // without notifying anyone.
            var session = Sessions.FirstOrDefault((x) => x.Id.Equals(s.Id));
            if (session == null)
            {
               return;
            }

            if (!Sessions.Remove(session))
            {
               return;
            }

            // Do not notify session ended event when disconnecting.
            if (isDisconnecting)
               return;

            // The session was created only for launch. The real session is reused.
            if (s.InPrelaunchMode)
            {
               return;
            }

            // The service hears about the end of all sessions only when no launch is pending and
            // no meaningful session remains. A session stolen by another client also hides the
            // client and marks the service as running in the background.
            if (!HasPendingLaunch && !MeaningfulSessions.Any())
            {
               if (s.DisconnectedReason == SDK.HorizonSessionDisconnectedReason.SessionStolen)
               {
                  logger.For().Info("All sessions are stolen, move client to background, and logoff server.");
                  serverService.IsBackground = true;
                  eventAggregator.GetEvent<ClientHideEvent>().Publish();
               }

               serverService.AllSessionsEnded(this);
            }
         };

         server.IdleTimeoutWarning.Handler += (hzServer) =>
         {
            // Whether a warning is shown depends on policy and on the remaining sessions, as
            // decided by ShouldShowIdleTimeoutWarning.
            if (ShouldShowIdleTimeoutWarning())
            {
               serverService.IdleTimeoutWarning(this, hzServer.PromptTimeBeforeIdleTimeout);
            }
         };

         server.IdleTimeout.Handler += (hzServer) =>
         {
            // Pending entitlement actions and launch connects are dropped first. An anonymous
            // login is disconnected outright, with no lock and no resumption.
            logger.For().Info("Session idle timed out in server {ServerUri}", Uri);
            CancelEntitlementActions();
            CancelLaunchItemConnect();

            if (IsAnonymousAuthenticated)
            {
               Disconnect();
               return;
            }

            // Read before LockSSO, because the Locked handler disconnects exactly these sessions,
            // and reading it afterwards could give false.
            var hasMeaningfulNonForeverAppSession = HasMeaningfulNonForeverAppSession;

            DeleteResumptionMonitor();
            // The monitor is rebuilt through the two-argument factory overload, with the same
            // auto-open rule as at login.
            resumptionMonitor = applicationResumptionMonitorFactory?.Create(this, false);
            if (resumptionMonitor != null)
            {
               resumptionMonitor.ShouldAutoOpenApps = (AppReconnectBehavior == ApplicationReconnectBehavior.AutoOpenApps);
            }

            eventAggregator.GetEvent<ShowEntitlementsEvent>().Publish(this);

            // Locking SSO keeps the login while the entitlements are shown; GetStuffBack or a
            // queued launch unlocks it again.
            server.LockSSO();

            // We should close only non-forever app sessions in OnBrokerSessionTimeout.
            if (hasMeaningfulNonForeverAppSession)
            {
               serverService.IdleTimeout(this);
            }
         };

         server.BrokerSessionTimeoutWarning.Handler += (args) =>
         {
            // The warning time is in seconds and is passed on together with the server's message.
            eventAggregator.GetEvent<BrokerSessionTimeoutWarningEvent>().Publish(new BrokerSessionTimeoutWarningEventArgs
            {
               Server = this,
               WarningTime = args.warningTimeSeconds,
               WarningMessage = args.warningMessage
            });
         };

         server.BrokerSessionTimeout.Handler += (message) =>
         {
            serverService.ServerTimedOut(this, message);
         };

         server.ShortcutsInstalled.Handler += (s) =>
         {
            logger.LogDebug("Shortcuts are installed successfully for server {ServerUri}.", Uri);
            // The installed shortcut set reported by the SDK replaces the saved one and is
            // persisted before listeners are told.
            serverPreference.Shortcuts.FromHorizonShortcuts(s);
            preference.SaveServer(serverPreference);
            eventAggregator.GetEvent<ShortcutsUpdatedEvent>().Publish(
            new ShortcutsUpdatedEventArgs
            {
               Server = this,
               IsInstalled = true,
            });
         };

         server.ShortcutsUninstalled.Handler += (s) =>
         {
            eventAggregator.GetEvent<ShortcutsUpdatedEvent>().Publish(
            new ShortcutsUpdatedEventArgs
            {
               Server = this,
               IsInstalled = false,
            });
         };

         server.SmartCardRemoved.Handler += (s) =>
         {
            eventAggregator.GetEvent<SmartCardRemovedEvent>().Publish(this);
         };

         server.AppAssociationRegistered.Handler += (appExtensions) =>
         {
            logger.LogDebug($"Register AppAssociations succeed for server {Uri}");
            // The SDK's resulting extension set is saved to the preference whether associations
            // were registered or unregistered.
            SaveHorizonAppExtensionsToPref(appExtensions);

            eventAggregator.GetEvent<AppAssociationUpdatedEvent>().Publish(
            new AppAssociationUpdatedEventArgs
            {
               Server = this,
               IsRegistered = true,
            });
         };

         server.AppAssociationUnregistered.Handler += (appExtensions) =>
         {
            logger.LogDebug($"Unregister AppAssociations succeed for server {Uri}");
            SaveHorizonAppExtensionsToPref(appExtensions);

            eventAggregator.GetEvent<AppAssociationUpdatedEvent>().Publish(
            new AppAssociationUpdatedEventArgs
            {
               Server = this,
               IsRegistered = false,
            });
         };

         server.CertificateError.Handler += (arg) =>
         {
            // Wraps the SDK connection in a SecondaryConnection so the user can later continue
            // through ProceedToConnection.
            eventAggregator.GetEvent<ServerCertificateErrorEvent>().Publish(
            new ServerCertificateErrorEventArgs
            {
               Server = this,
               Url = arg.Url,
               PeerCertificateErrorCode = arg.ErrorCode.ToPeerCertificateErrorCode(),
               Error = arg.ErrorMessage,
               Certificates = arg.Certificates,
               SecondaryConnection = new SecondaryConnection(arg.Connection)
            });
         };

         // The tunnel handlers are method groups so that RemoveEventHandlers can detach exactly
         // these delegates during Disconnect.
         server.TunnelNetworkInterrupted.Handler += OnTunnelNetworkInterrupted;
         server.TunnelSocketError.Handler += OnTunnelSocketError;
         server.TunnelDisconnected.Handler += OnTunnelDisconnectAndLogOff;
         server.TunnelReconnectDisallowed.Handler += OnTunnelDisconnectAndLogOff;
         server.TunnelGeneralError.Handler += OnTunnelDisconnectAndLogOff;
         server.PartnerAppLaunchRequest.Handler += PartnerAppLaunchRequestHandler;
      }

      /// <summary>
      /// Takes the field rather than the lazy property, so it never creates an SDK object and does
      /// nothing when none exists.
      /// </summary>
      private void RemoveEventHandlers(IHorizonServer server)
      {
         if (server != null)
         {
            logger.For().Debug("Remove the registered event handlers for the server {uri}", Uri);
            server.TunnelNetworkInterrupted.Handler -= OnTunnelNetworkInterrupted;
            server.TunnelSocketError.Handler -= OnTunnelSocketError;
            server.TunnelDisconnected.Handler -= OnTunnelDisconnectAndLogOff;
            server.TunnelReconnectDisallowed.Handler -= OnTunnelDisconnectAndLogOff;
            server.TunnelGeneralError.Handler -= OnTunnelDisconnectAndLogOff;
         }
      }

      /// <summary>
      /// Disposes the monitor only if it is IDisposable and always clears the reference; calling it
      /// again does nothing.
      /// </summary>
      private void DeleteResumptionMonitor()
      {
         (resumptionMonitor as IDisposable)?.Dispose();
         resumptionMonitor = null;
      }

      /// <summary>
      /// The resumption events are published to every server; only the one that matches drops its
      /// monitor.
      /// </summary>
      private void OnStartAppsResume(IServer server)
      {
         // Publish event to all servers including this one.
         if (server == this)
         {
            DeleteResumptionMonitor();
         }
      }

      private void OnCancelAppsResume(IServer server)
      {
         // Publish event to all servers including this one.
         if (server == this)
         {
            DeleteResumptionMonitor();
         }
      }

      private void PartnerAppLaunchRequestHandler(HorizonLaunchRequest request)
      {
         // Handles a launch request from a partner app by queueing a normal launch request and
         // publishing EntitlementRequestEvent.
         logger.LogDebug("Received launch request for '{Entitlement}' from partner app.", request.launchItemId);

         RequestEntitlementAction(new EntitlementLaunchRequest(serverService)
         {
            Entitlement = request.launchItemId,
            ParametricPreference = new ControllerApiPreference()
            {
               DesktopLayout = request.launchLayout.ToDesktopLayout(),
               DesktopProtocol = request.launchProtocol.ToRemoteProtocol() is not RemoteProtocol.INVALID ? request.launchProtocol.ToRemoteProtocol() : null,
               AppProtocol = request.launchProtocol.ToRemoteProtocol() is not RemoteProtocol.INVALID ? request.launchProtocol.ToRemoteProtocol() : null,
               SAMLart = request.samlArtifact,
               HideClientAfterLaunchSession = ParametricPreference?.HideClientAfterLaunchSession,
               AutoConnectUsbOnStartup = ParametricPreference?.AutoConnectUsbOnStartup,
               AutoConnectUsbOnInsert = ParametricPreference?.AutoConnectUsbOnInsert,
            }
         });
         eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(this);
      }

      /// <summary>
      /// A session is meaningful according to its own IsMeaningful flag; these views are computed
      /// on each read.
      /// </summary>
      public IEnumerable<ISession> MeaningfulSessions => Sessions.Where(s => s.IsMeaningful);

      public bool HasMeaningfulNonForeverAppSession =>
         Sessions.Any((s) => s.IsMeaningful && s.IsApplication && !s.IsForeverSession);

      /// <summary>
      /// Sessions with a positive logoff delay in minutes; zero or less means no forced logoff.
      /// </summary>
      public IEnumerable<ISession> SessionsToForceLogoffAfterDisconnection =>
         Sessions.Where(s => s.LogoffAfterDisconnectMins > 0);

      public bool HasMeaningfulForeverSession =>
         Sessions.Where((s) => s.IsMeaningful).Any(s => s.IsForeverSession);

      public bool BrokerSessionTimedOutWithForeverSessionExisting
      {
         get => brokerSessionTimedOutWithForeverSessionExisting;
         set => brokerSessionTimedOutWithForeverSessionExisting = value;
      }

      /// <summary>
      /// Built from entitlements rather than sessions: an application session counts when it has
      /// remotable assets or when its matching session reports remotable content.
      /// </summary>
      public IEnumerable<IEntitlement> MeaningfulApplicationSessions => GetEntitlements().Where(entitlement =>
         entitlement.IsApplicationSession &&
         (entitlement.HasRemotableAssests || Sessions.Any(s => s.Id == entitlement.SessionId && s.HasRemotableContent)));

      public IEnumerable<ISession> MultiLaunchSessions => Sessions.Where(s => s.IsMultiLaunchMode);

      /// <summary>
      /// Wraps every SDK entitlement anew on each call; the returned list is not cached.
      /// </summary>
      public IList<IEntitlement> GetEntitlements()
      {
         var entitlements = new List<IEntitlement>();
         foreach (var horizonEntitlement in HorizonServer.GetEntitlements())
         {
            entitlements.Add(entitlementFactory.Create(this, horizonEntitlement));
         }

         return entitlements;
      }

      public IEntitlement LookupEntitlement(string idOrName)
      {
         // An unknown id or name yields null rather than an empty wrapper.
         var horizonEntitlement = HorizonServer.LookupEntitlement(idOrName);
         if (horizonEntitlement == null)
         {
            return null;
         }

         return entitlementFactory.Create(this, horizonEntitlement);
      }

      public IEntitlement LookupEntitlementwithPattern(string name, string pattern)
      {
         var horizonEntitlement = HorizonServer.LookupEntitlementwithPattern(name, pattern);
         if (horizonEntitlement == null)
         {
            return null;
         }

         return entitlementFactory.Create(this, horizonEntitlement);
      }

      public IEntitlement RequireEntitlement(string id, string name, EntitlementType type)
      {
         // The client entitlement type is converted to the SDK type, and a null SDK result gives
         // null.
         var horizonEntitlement = HorizonServer.RequireEntitlement(id, name, type.ToHorizonEntitlementType());
         if (horizonEntitlement != null)
         {
            return entitlementFactory.Create(this, horizonEntitlement);
         }

         return null;
      }

      public ISession LookupSession(string id) => Sessions.FirstOrDefault(session => session.Id == id);

      public bool IsAnonymousAuthenticated => HorizonServer.IsAnonymousAuthenticated;

      public SecureString SamlArtifact
      {
         get => samlArtifact;
         set
         {
            // Replaces the value only when none is stored or the new one differs according to
            // EqualsTo; an equal value keeps the existing instance.
            if (samlArtifact == null || samlArtifact.EqualsTo(value) == false)
               samlArtifact = value;
         }
      }

      public bool IsWS1Access
      {
         get => isWS1Access;
         private set => isWS1Access = value;
      }

      public bool IsSamlAuthenticated => HorizonServer.IsSamlAuthenticated;
      /// <summary>
      /// Uses a null-conditional check, so this is false when no SDK object could be created.
      /// </summary>
      public bool IsLoggedIn => HorizonServer?.IsLoggedIn == true;

      public bool IsHideServerInfo => HorizonServer.IsHideServerInfo;

      public bool EnforcedLaunchEnabled
      {
         get => enforcedLaunchEnabled;
         set
         {
            // Setting false disposes the scheduler for good. Setting true again only stores the
            // flag, because nothing here builds a new scheduler.
            if (value is false)
            {
               // When remote applications are launched one after another while entitlmentActionScheduler is running at the same time,
               // there is a problem that they run in 'MULTI_DISCONNECT_ALL_SESSIONS' mode. 
               // In case of application CategoryFolder, it takes more time to display because it is necessary to call GetEntitlements() additionally.
               // So, before launching the remote application, we pause the scheduler by setting as an EnforcedLaunchEnabled is false, 
               // and resume it after the launch is completed.
               entitlementActionScheduler?.Dispose();
               entitlementActionScheduler = null;
            }
            enforcedLaunchEnabled = value;
         }
      }

      public bool HasPendingLaunch => HorizonServer.HasPendingLaunch;
      public bool IsLaunchingFailed => HorizonServer.IsLaunchingFailed;

      public string WorkspaceOneHostname
      {
         get => HorizonServer.WorkspaceOneHostname;
         private set => HorizonServer.WorkspaceOneHostname = value;
      }

      /// <summary>
      /// With no parametric preference every null-conditional comparison is true, so the result
      /// depends only on anonymous login.
      /// </summary>
      public bool IsPreLaunchAllowed =>
         ParametricPreference?.ParametricType != ParametricType.SERVER_LAUNCH &&
         ParametricPreference?.Unattended != true && ParametricPreference?.NonInteractive != true &&
         ParametricPreference?.InstallShortcutsThenQuit != true &&
         !IsAnonymousAuthenticated;

      /// <summary>
      /// The comparison binds tighter than the null-coalescing operator, so a set policy wins
      /// outright; for example, a policy of false gives false even if the parametric value is true.
      /// </summary>
      public bool SingleAutoConnectEnabled => groupPolicies.SingleAutoConnect ??
                                              ParametricPreference?.SingleAutoConnect == true;
      public bool GetStuffBackConfirmed { get; set; }

      /// <summary>
      /// Recomputed on each read from the current preference, policies and parametric preference.
      /// </summary>
      public ApplicationReconnectBehavior AppReconnectBehavior => preference.CalculateAppReconnectBehavior(groupPolicies, ParametricPreference);

      public bool IsWs1Mode => HorizonServer.IsWs1Mode;
      public bool IsReauthAvailable => HorizonServer.IsReauthAvailable;

      public string SignedInUPN => HorizonServer.SignedInUser;
      public string SignedInUserName => HorizonServer.SignedInUserName;
      
      public bool HasDesktopSession => Sessions.Any(s => s.IsDesktop);

      public IList<string> GetFavoriteList() => HorizonServer.GetFavoriteList();
      public void SetFavoriteList(IList<string> favoriteList) => HorizonServer.SetFavoriteList(favoriteList.ToList());

      public RemoteProtocol? GlobalPreferredProtocol
      {
         get
         {
            // Stored as a string under a fixed key in the server-side user preferences; a missing
            // value reads as null.
            string value = HorizonServer.GetUserPreference("globalPreferredProtocol");
            return value == null ? null : value.ValueToRemoteProtocol();
         }
         set { HorizonServer.SetUserPreference("globalPreferredProtocol", value.ToString()); }
      }

      public string LastUsedViewType
      {
         get => HorizonServer.GetUserPreference("lastUsedViewType");
         set => HorizonServer.SetUserPreference("lastUsedViewType", value);
      }

      public string LastUsedDesktop => HorizonServer.GetUserPreference("lastUsedDesktop");

      public bool HideClientAfterLaunchSession { get; private set; }

      public bool StartFileInstallation(IList<string> ids)
      {
         return HorizonServer.StartFileInstallation(ids);
      }

      public bool Disconnect(bool signOut = false)
      {
         logger.For().Info("The server {uri} is disconnecting...", Uri);

         // Set first so that sessions ending during the disconnect are removed silently.
         isDisconnecting = true;

         RemoveEventHandlers(horizonServer);

         // A new connection record drops the previous login's user, domain and flags.
         connection = new ServerConnection();
         entitlementActionScheduler?.Stop();
         entitlementActionScheduler?.CancelAll();
         ParametricPreference?.ClearSensitiveInfo();

         // Save last refresh token.
         ServerPreference.LastRefreshToken =
            signOut || ServerPreference.IsPrivateMode || IsWS1Access ? null : HorizonServer.RefreshToken;

         // Save server preference in one place.
         // For example, when login in private mode with idle timeout/unlocking, disconnect clears the last refresh token.
         if (preference.FindServer(Uri) != null) preference.SaveServer(ServerPreference);

         clientVersionRestrictionWarned = false;
         shortcutsEmitter = null;

         // The SDK disconnect flag is true on sign-out, or in private mode without WS1 access. It
         // returns false when no SDK object exists.
         return horizonServer?.Disconnect(ServerPreference.IsPrivateMode && !IsWS1Access || signOut) ?? false;
      }

      public void GetStuffBack()
      {
         // Confirming also forces automatic reopening of apps before SSO is unlocked.
         GetStuffBackConfirmed = true;
         if (resumptionMonitor != null)
         {
            resumptionMonitor.ShouldAutoOpenApps = true;
         }
         HorizonServer.UnlockSSO();
      }

      /// <summary>
      /// Fills in protocol, layout, size, monitors and USB settings on the entitlement before a
      /// launch or prelaunch. Applications and application sessions use per-farm preferences, and
      /// desktops use per-desktop preferences.
      /// </summary>
      private void PrepareLaunch(IEntitlement entitlement, IParametricPreference parametricPreference)
      {
         if (entitlement.IsApplication || entitlement.IsApplicationSession)
         {
            // Falls through parametric, server, then global preference, then the entitlement
            // default. For example, with none of these set and a default of INVALID, PCOIP is
            // used.
            entitlement.Protocol =
               parametricPreference?.AppProtocol ??
               serverPreference.AppPreferredProtocol ??
               GlobalPreferredProtocol ??
               (entitlement.DefaultProtocol == RemoteProtocol.INVALID
                  ? RemoteProtocol.PCOIP
                  : entitlement.DefaultProtocol);
            // Applications always use the multi-monitor layout, sized over the monitors selected
            // for apps.
            entitlement.DesktopLayout = DesktopLayout.MULTIMONITOR;
            entitlement.DesktopSize = monitorService.CalcDisplaySize(preference.AppSelectedMonitors).ToDesktopSize();
            entitlement.Monitors = monitorService.ValidateMonitors(preference.AppSelectedMonitors);
            // Current HZN only support multi-launch of applications.
            ISessionPreference pref = serverPreference.GetFarm(entitlement.OriginId);
            // Multi-launch mode changes only when the entitlement allows it and a saved choice for
            // this entitlement exists; otherwise the entitlement's own mode stays.
            if (entitlement.MultiLaunchChangeAllowed)
            {
               bool? multiSessionEnabled = pref?.GetMultiSessionEnabled(entitlement.Id);
               if (multiSessionEnabled != null)
               {
                  entitlement.IsMultiLaunchMode = (bool)multiSessionEnabled;
               }
            }

            // Policy first, then parametric value, then the saved farm preference.
            entitlement.AutoConnectUsbOnStartup = groupPolicies.AutoConnectUsbOnStartup ??
                                                  parametricPreference?.AutoConnectUsbOnStartup ??
                                                  pref.AutoConnectUsbOnStartup;
            entitlement.AutoConnectUsbOnInsert = groupPolicies.AutoConnectUsbOnInsert ??
                                                 parametricPreference?.AutoConnectUsbOnInsert ??
                                                 pref.AutoConnectUsbOnInsert;

            // The saved device list applies only when nothing overrides it: the feature is
            // enabled, neither policy nor parametric value is set, and the saved boolean is false.
            // Otherwise null is passed.
            if (groupPolicies.IsFeatureDisabled(Features.AutomaticallyConnectUSBOnStartup) ||
                groupPolicies.AutoConnectUsbOnStartup != null ||
                parametricPreference?.AutoConnectUsbOnStartup != null ||
                pref.AutoConnectUsbOnStartup)
            {
               entitlement.SetAutoConnectUsbDevicesOnStartup(null);
            }
            else
            {
               entitlement.SetAutoConnectUsbDevicesOnStartup(
                  pref.AutoConnectUsbDevicesOnStartup);
            }

            if (groupPolicies.IsFeatureDisabled(Features.AutomaticallyConnectUSBOnStartup) ||
                groupPolicies.AutoConnectUsbOnInsert != null ||
                parametricPreference?.AutoConnectUsbOnInsert != null ||
                pref.AutoConnectUsbOnInsert)
            {
               entitlement.SetAutoConnectUsbDevicesOnInsert(null);
            }
            else
            {
               entitlement.SetAutoConnectUsbDevicesOnInsert(
                  pref.AutoConnectUsbDevicesOnInsert);
            }
         }
         else
         {
            // Desktop settings come from the per-desktop preference for this entitlement id.
            ISessionPreference pref = serverPreference.GetDesktop(entitlement.Id);
            DesktopLayout desktopLayout =
               groupPolicies.DesktopLayout ?? parametricPreference?.DesktopLayout ?? pref.DesktopLayout;
            // A collaboration desktop cannot use the multi-monitor layout, so it falls back to
            // full screen.
            if (entitlement.IsCollaboration && desktopLayout == DesktopLayout.MULTIMONITOR)
            {
               desktopLayout = DesktopLayout.FULLSCREEN;
            }

            IList<int> selectedMonitors = parametricPreference?.Monitors ?? pref.SelectedMonitors;

            // Unlike the application branch, there is no global protocol and no INVALID fallback
            // here.
            entitlement.Protocol = parametricPreference?.DesktopProtocol ?? pref.Protocol ?? entitlement.DefaultProtocol;
            entitlement.DesktopLayout = desktopLayout;
            entitlement.Monitors = monitorService.ValidateMonitors(selectedMonitors);
            entitlement.AutoConnectUsbOnStartup = groupPolicies.AutoConnectUsbOnStartup
                                                  ?? parametricPreference?.AutoConnectUsbOnStartup
                                                  ?? pref.AutoConnectUsbOnStartup;
            entitlement.AutoConnectUsbOnInsert = groupPolicies.AutoConnectUsbOnInsert
                                                 ?? parametricPreference?.AutoConnectUsbOnInsert
                                                 ?? pref.AutoConnectUsbOnInsert;

            if (groupPolicies.IsFeatureDisabled(Features.AutomaticallyConnectUSBOnStartup) ||
                groupPolicies.AutoConnectUsbOnStartup != null ||
                parametricPreference?.AutoConnectUsbOnStartup != null ||
                pref.AutoConnectUsbOnStartup)
            {
               entitlement.SetAutoConnectUsbDevicesOnStartup(null);
            }
            else
            {
               entitlement.SetAutoConnectUsbDevicesOnStartup(
                  pref.AutoConnectUsbDevicesOnStartup);
            }

            if (groupPolicies.IsFeatureDisabled(Features.AutomaticallyConnectUSBOnStartup) ||
                groupPolicies.AutoConnectUsbOnInsert != null ||
                parametricPreference?.AutoConnectUsbOnInsert != null ||
                pref.AutoConnectUsbOnInsert)
            {
               entitlement.SetAutoConnectUsbDevicesOnInsert(null);
            }
            else
            {
               entitlement.SetAutoConnectUsbDevicesOnInsert(
                  pref.AutoConnectUsbDevicesOnInsert);
            }

            // A locked screen size fixes the remote resolution and sizes the window to it on the
            // last used monitor. With resolution and DPI sync allowed, the entitlement's preferred
            // values are used; otherwise the saved resolution and DPI apply.
            if (groupPolicies.LockedScreenSize is not null)
            {
               var size = new DesktopSize(groupPolicies.LockedScreenSize.Value.Width,
                  groupPolicies.LockedScreenSize.Value.Height);
               entitlement.DesktopSize = monitorService.GetWindowedDisplaySize(pref.LastMonitorIndex, size);
               entitlement.RemoteResolution = size;
               entitlement.RemoteSystemDPI = pref.RemoteSystemDPI;
            }
            else if (groupPolicies.AllowResolutionDpiSync == true)
            {
               entitlement.RemoteResolution = entitlement.PreferredRemoteResolution;
               entitlement.RemoteSystemDPI = entitlement.PreferredRemoteSystemDPI;
            }
            else
            {
               entitlement.RemoteResolution = new DesktopSize(pref.ResolutionWidth, pref.ResolutionHeight);
               entitlement.RemoteSystemDPI = pref.RemoteSystemDPI;
            }

            // Without a locked size, the display size follows the layout, using the parametric
            // size or the saved custom width and height for a custom layout.
            if (groupPolicies.LockedScreenSize == null)
            {
               DesktopSize customSize = parametricPreference?.DesktopSize ??
                                        new DesktopSize(pref.CustomWidth, pref.CustomHeight);
               entitlement.DesktopSize =
                  CalcDesktopDisplaySize(pref.LastMonitorIndex, desktopLayout, customSize, selectedMonitors);
            }
         }
      }

      public bool RequestLaunch(IEntitlement entitlement, IParametricPreference parametricPreference)
      {
         // A null entitlement is refused with a warning and false.
         if (entitlement == null)
         {
            logger.For().Warn("The entitlement is null");
            return false;
         }

         logger.For().Debug("Launching {Entitlement}", entitlement.Name);

         if (parametricPreference == null)
         {
            // Without an explicit preference, the one given to Connect is used for this launch.
            parametricPreference = ParametricPreference;
         }
         // Policy decides when set; otherwise either the parametric flag or the user preference
         // turns hiding on. For example, an unset policy, a parametric false and a preference true
         // give true.
         HideClientAfterLaunchSession = groupPolicies.HideClientAfterLaunchSession ??
                                        (parametricPreference?.HideClientAfterLaunchSession == true ||
                                        preference.HideClientAfterLaunchSession);
         if (HideClientAfterLaunchSession)
         {
            logger.For().Trace("Hide client after launch session: GPO={0}, parametric preference={1}, user preference={2}.",
               groupPolicies.HideClientAfterLaunchSession, parametricPreference?.HideClientAfterLaunchSession, preference.HideClientAfterLaunchSession);
         }

         PrepareLaunch(entitlement, parametricPreference);

         // The artifact goes to the SDK as plain text and is cleared here, so it serves one launch
         // only.
         HorizonServer.SamlArtifact = SamlArtifact?.ToPlainString();
         SamlArtifact?.Clear();

         if (HorizonServer.UnlockSSO())
         {
            // Hold resumption monitor if app re-auth is requested 
            // before server launch (i.e. remote application while client is idle).
            // Then DecideToResumeApps having chance to continue launch after login.
            if (entitlement.IsApplication && !entitlement.IsMultiLaunchMode && resumptionMonitor != null)
            {
               // Flags the single-launch app so the monitor waits for it instead of offering
               // resumption.
               resumptionMonitor.IsWaitingAppLaunched = true;
            }

            eventAggregator.GetEvent<ServerUnlockingEvent>().Publish(this);

            // High priority puts this launch ahead of other queued actions; the scheduler runs it
            // once the server is unlocked.
            RequestEntitlementAction(new EntitlementLaunchRequest(serverService)
            {
               Entitlement = entitlement.Id,
               HighPriority = true,
               ParametricPreference = parametricPreference
            });

            // Launch action put off because of the locked server.
            // The horizonSDK.LaunchItemOperationResult returned without actual launch will be misused.
            // So, this RequestLaunch method returns 'false' anyway.
            return false;
         }
         else
         {
            // On the direct path, parametric secrets are cleared before the SDK launch.
            parametricPreference?.ClearSensitiveInfo();

            return Launch(entitlement);
         }
      }

      /// <summary>
      /// Launches with whatever settings the entitlement already holds; RequestLaunch calls
      /// PrepareLaunch before reaching here.
      /// </summary>
      public bool Launch(IEntitlement entitlement)
      {
         logger.For().Debug("Start launching {Entitlement} with {Protocol}.",
            entitlement.Name, entitlement.Protocol.ToString());
         return HorizonServer.Launch(entitlement.Raw<SDK.IHorizonEntitlement>());
      }

      public bool RequestPreLaunch(IEntitlement entitlement)
      {
         // Prepares with no parametric preference, so only policies and saved preferences shape
         // the prelaunch.
         PrepareLaunch(entitlement, null);

         return HorizonServer.PreLaunch(entitlement.Raw<SDK.IHorizonEntitlement>());
      }

      public void CancelLaunchItemConnect(bool canExitClient = true)
      {
         HorizonServer.CancelLaunchItemConnect();
         // canExitClient is passed to the service; RequestEntitlementAction passes false when it
         // clears a failed launch.
         serverService.EntitlementLaunchCancelled(this, canExitClient);
      }

      public void RetryLaunch()
      {
         HorizonServer.RetryLaunch();
      }

      private DesktopSize CalcDesktopDisplaySize(int monitorIndex, DesktopLayout desktopLayout,
         DesktopSize desktopSize, IList<int> selectedMonitors)
      {
         // Windowed layouts size to the given monitor, full screen takes that monitor's bounds,
         // and any other layout, including multi-monitor, spans the selected monitors.
         return desktopLayout switch
         {
            DesktopLayout.WINDOW_SMALL => monitorService.GetSmallDisplaySize(monitorIndex),
            DesktopLayout.WINDOW_LARGE => monitorService.GetLargeDisplaySize(monitorIndex),
            DesktopLayout.CUSTOM => monitorService.GetWindowedDisplaySize(monitorIndex, desktopSize),
            DesktopLayout.FULLSCREEN => monitorService.AtOrPrimary(monitorIndex).Bounds.ToDesktopSize(),
            _ => monitorService.CalcDisplaySize(selectedMonitors).ToDesktopSize()
         };
      }

      public bool ResetDesktop(string entitlementId)
      {
         return HorizonServer.ResetDesktop(entitlementId);
      }

      public bool RestartDesktop(string entitlementId)
      {
         return HorizonServer.RestartDesktop(entitlementId);
      }

      public bool LogoffDesktop(string entitlementId)
      {
         return HorizonServer.LogoffDesktop(entitlementId);
      }

      public bool LogoffDesktopAndReconnect(string entitlementId)
      {
         return HorizonServer.LogoffDesktopAndReconnect(entitlementId);
      }

      public void AuthenticationCanceled()
      {
         HorizonServer.AuthenticationCanceled();
      }

      public bool ContinueAuthentication()
      {
         return HorizonServer.ContinueAuthentication();
      }

      public bool SubmitKioskWindowsPassword(string user, SecureString password, string domain)
      {
         ParametricPreference?.ClearSensitiveInfo();

         return HorizonServer.SubmitKioskWindowsPassword(user, password, domain);
      }

      public bool SubmitWindowsPassword(string user, SecureString password, string domain)
      {
         // User and domain are recorded before submitting, so a successful login can save them as
         // last used values.
         ServerConnection.UserName = user;
         ServerConnection.DomainName = domain;

         ParametricPreference?.ClearSensitiveInfo();

         return HorizonServer.SubmitWindowsPassword(user, password, domain);
      }

      public bool SubmitWindowsPasswordChange(string user, SecureString oldPassword, SecureString newPassword,
         SecureString confirm)
      {
         return HorizonServer.SubmitWindowsPasswordChange(user, oldPassword, newPassword, confirm);
      }

      public bool SubmitSecurIdPasscode(string user, SecureString passcode)
      {
         // Recorded for the AuthenticationRequired and LoggedIn handlers, which may remember it as
         // the last RSA user.
         ServerConnection.RsaUserName = user;

         return HorizonServer.SubmitSecurIdPasscode(user, passcode);
      }

      public bool SubmitSecurIdNextTokencode(SecureString nextTokencode)
      {
         return HorizonServer.SubmitSecurIdNextTokencode(nextTokencode);
      }

      public bool SubmitSecurIdPinChange(SecureString newPin, SecureString confirmPin)
      {
         return HorizonServer.SubmitSecurIdPinChange(newPin, confirmPin);
      }

      public bool SubmitAnonymousLogin(string user)
      {
         return HorizonServer.SubmitAnonymousLogin(user);
      }

      public bool SubmitSmartCardAuth(SecureString pin, string usernameHint)
      {
         return HorizonServer.SubmitSmartCardAuth(pin, usernameHint);
      }

      public bool SubmitOAuthCode(string code, string tenantDomain, string redirectUri, int version)
      {
         // The tenant domain is recorded so that LoggedIn saves it as the last domain.
         ServerConnection.DomainName = tenantDomain;

         return HorizonServer.SubmitOAuthCode(code, tenantDomain, redirectUri, version);
      }

      public bool SubmitOAuthRefreshToken(SecureString token, string tenantDomain)
      {
         ServerConnection.DomainName = tenantDomain;

         return HorizonServer.SubmitOAuthRefreshToken(token, tenantDomain);
      }

      public void RevokeOta(SecureString ota)
      {
         // A null or empty value does nothing. The log shows the value only after MaskMiddle(4),
         // and the secure string is cleared after use.
         if (ota?.Length > 0)
         {
            HorizonServer?.RevokeOta(ota);
            logger.For().Trace("The OTA {Ota} is revoked.", ota.ToPlainString().MaskMiddle(4));
            ota.Clear();
         }
      }

      public void RequestEntitlementAction(IEntitlementAction request)
      {
         // A new launch after a failed launch first cancels the failed connect without letting the
         // client exit.
         if (request is EntitlementLaunchRequest && IsLaunchingFailed)
         {
            CancelLaunchItemConnect(false);
         }

         logger.For().Info("Request action {Action} for '{Entitlement}' on '{ServerUri}'",
                           request.GetType().Name, request.Entitlement, Uri);
         entitlementActionScheduler?.RequestAction(request);
      }

      public void CancelEntitlementActions()
      {
         logger.For().Debug("Cancel all entitlement actions on '{ServerUri}'.", Uri);

         // Do not cancel entitlement launch requests.
         entitlementActionScheduler?.CancelAll();
      }

      public void ProcessEntitlementRequest()
      {
         logger.For().Debug("Process entitlement request on '{ServerUri}'.", Uri);
         // Asks the scheduler to run its queued actions; without a scheduler nothing happens.
         entitlementActionScheduler?.Process();
      }

      public bool IsAutoConnectTo(string id)
      {
         return HorizonServer.IsAutoConnectTo(id);
      }

      public void SetAutoConnect(string id, bool autoConnect)
      {
         HorizonServer.SetAutoConnectTo(id, autoConnect);
      }

      public bool IsShortcutsConfigured()
      {
         return HorizonServer.IsShortcutsConfigured();
      }

      public void InstallShortcuts()
      {
         HorizonServer.InstallShortcutsAsync(new SDK.HorizonShortcuts(serverPreference.Shortcuts));
      }

      public void UninstallShortcuts()
      {
         logger.LogDebug($"Uninstall shortcuts for server {Uri}");
         HorizonServer.UninstallShortcuts(new SDK.HorizonShortcuts(serverPreference.Shortcuts));
      }

      public void UninstallShortcutsAsync()
      {
         logger.LogDebug($"Uninstall shortcuts async for server {Uri}");
         HorizonServer.UninstallShortcutsAsync(new SDK.HorizonShortcuts(serverPreference.Shortcuts));
      }

      public void UserConfirmedShortcutsInstall(bool allowed)
      {
         // Records the choice and turns off the prompt, but does not save the preference itself.
         ServerPreference.InstallShortcutEnabled = allowed;
         ServerPreference.InstallShortcutPrompt = false;
         if (allowed)
         {
            InstallShortcuts();
         }
      }

      private SDK.HorizonAppExtensions ConvertToHorizonAppExtensionsForSDK(IFileRedirection fr)
      {
         // Read settings from cache file and create SDK.HorizonAppExtensions objects
         var appExtensions = new SDK.HorizonAppExtensions();
         // A null redirection object yields an empty extension set. Each application is keyed by
         // its id, with its extensions mapped from name to display name.
         foreach (var appExtensionInfo in fr?.AppExtensionInfos ?? Enumerable.Empty<IAppExtensionInfo>())
         {
            var horizonAppExtension = new SDK.HorizonAppExtension();
            horizonAppExtension.ApplicationId = appExtensionInfo.AppId;
            horizonAppExtension.ApplicationName = appExtensionInfo.AppName;

            foreach (var appExtension in appExtensionInfo.Extensions)
            {
               horizonAppExtension.Extensions.Add(appExtension.Name, appExtension.DisplayName);
            }
            appExtensions.Add(horizonAppExtension.ApplicationId, horizonAppExtension);
         }

         return appExtensions;
      }

      private void SaveHorizonAppExtensionsToPref(SDK.HorizonAppExtensions appExtensions)
      {
         // Create FileRedirection object from appExtensions and save to ServerPref
         var appExtensionInfos = new List<IAppExtensionInfo>();
         foreach (var item in appExtensions)
         {
            var horizonAppExtension = item.Value;
            var extensions = new List<IAppExtension>();

            foreach (var extension in horizonAppExtension.Extensions)
            {
               extensions.Add(new AppExtension(extension.Key, extension.Value));
            }
            appExtensionInfos.Add(new AppExtensionInfo(horizonAppExtension.ApplicationId, horizonAppExtension.ApplicationName, extensions));
         }
         var fr = new FileRedirection(appExtensionInfos);
         serverPreference.FileRedirection = fr;

         // Persisted only when this server is already stored.
         if (preference.FindServer(Uri) != null)
         {
            preference.SaveServer(serverPreference);
         }
      }

      public void RegisterAppAssociations()
      {
         // Skip FileRedir when it is disabled and in unattended mode (to avoid the scripted access from abnormal sever).
         // PCoIP-138130.
         if (groupPolicies.DisableSharing == true ||
             groupPolicies.DisableFileRedirection == true ||
             !serverPreference.IsFileRedirEnabled ||
             ParametricPreference?.Unattended == true)
         {
            return;
         }

         // Same checks as the async variant; this one calls the blocking SDK registration.
         logger.LogDebug($"Register AppAssociations for server {Uri}");
         HorizonServer.RegisterAppAssociations(ConvertToHorizonAppExtensionsForSDK(serverPreference.FileRedirection));
      }

      public void RegisterAppAssociationsAsync()
      {
         // Skip FileRedir when it is disabled and in unattended mode (to avoid the scripted access from abnormal sever).
         // PCoIP-138130.
         if (groupPolicies.DisableSharing == true ||
             groupPolicies.DisableFileRedirection == true ||
             !serverPreference.IsFileRedirEnabled ||
             ParametricPreference?.Unattended == true)
         {
            return;
         }

         logger.LogDebug($"Register AppAssociations async for server {Uri}");
         HorizonServer.RegisterAppAssociationsAsync(ConvertToHorizonAppExtensionsForSDK(serverPreference.FileRedirection));
      }

      public void UnregisterAppAssociations()
      {
         // Nothing is unregistered when no saved application has extensions.
         if (!serverPreference.FileRedirection.AppExtensionInfos.Any()) return;

         logger.LogDebug($"Unregister AppAssociations for server {Uri}");
         HorizonServer.UnregisterAppAssociations(ConvertToHorizonAppExtensionsForSDK(serverPreference.FileRedirection));
      }

      public void UnregisterAppAssociationsAsync()
      {
         if (!serverPreference.FileRedirection.AppExtensionInfos.Any()) return;

         logger.LogDebug($"Unregister AppAssociations async for server {Uri}");
         HorizonServer.UnregisterAppAssociationsAsync(ConvertToHorizonAppExtensionsForSDK(serverPreference.FileRedirection));
      }

      public void RequestRefreshLaunchItemList(bool forcibly)
      {
         // Queues a refresh on the scheduler and publishes the refresh event, even when no
         // scheduler exists.
         entitlementActionScheduler?.RequestAction(new EntitlementRefreshRequest(forcibly));
         eventAggregator.GetEvent<EntitlementRefreshEvent>().Publish(this);
      }

      public void RefreshLaunchItemList()
      {
         HorizonServer.RefreshLaunchItemList();
      }

      public void ResetAllApplicationSessions()
      {
         // A forced refresh is requested even when a reset is already running.
         RequestRefreshLaunchItemList(true);
         resetApplicationEmitter ??= new ResetApplicationSessionEmitter(eventAggregator);
         if (resetApplicationEmitter.IsInProcess)
         {
            return;
         }

         // Marked as running before the reset starts; nothing in this class clears the flag, so it
         // stays set until the emitter or a listener clears it.
         resetApplicationEmitter.IsInProcess = true;
         resetApplicationEmitter.ResetApplicationSessions();
      }

      public void ResetAppSession(string id)
      {
         HorizonServer.ResetAppSession(id);
      }

      public bool ShouldShowResumptionPrompt()
      {
         return resumptionMonitor?.ShouldShowResumptionPrompt() ?? false;
      }

      public void CancelLogin(bool? isReAuthentication)
      {
         // The SDK is told first. A first login is then abandoned by disconnecting, while a
         // re-authentication keeps the login.
         AuthenticationCanceled();

         if (isReAuthentication != true)
         {
            Disconnect();
         }
         else
         {
            // Cancel Entitlement Actions that are related to launching
            entitlementActionScheduler?.CancelAll(true);
            logger.For().Debug("The entitlement actions are also canceled because of the re-auth is canceled.");
            if (resumptionMonitor != null)
            {
               // The auto-open rule is restored from the reconnect behavior, undoing any forced
               // reopening from GetStuffBack.
               resumptionMonitor.ShouldAutoOpenApps = (AppReconnectBehavior == ApplicationReconnectBehavior.AutoOpenApps);
            }
            HorizonServer.CancelUnlockSSO();
            eventAggregator.GetEvent<ServerReAuthCanceledEvent>().Publish(this);
            serverService.Cancelled();
         }
      }

      public void ProceedToConnection(ISecondaryConnection secondaryConnection)
      {
         // The service is told the connection is in progress again. A null connection or a failed
         // Proceed call ends in Disconnect.
         serverService.Connecting(this);
         if (secondaryConnection?.Proceed() != true)
         {
            Disconnect();
         }
      }

      public void UnlockDesktop(string session, string ticket, SecureString secret)
      {
         // Uses the field, so nothing happens when no SDK object exists.
         horizonServer?.UnlockDesktop(session, ticket, secret);
      }

      public void AddShadowSession(string sessionId)
      {
         if (shadowSessions == null)
         {
            shadowSessions = new List<string>();
         }

         // Ignores duplicates, then pushes the whole list to the SDK.
         if (!shadowSessions.Contains(sessionId))
         {
            shadowSessions.Add(sessionId);
         }

         HorizonServer.CollaborationSessions = shadowSessions;
      }

      public void RemoveShadowSession(string sessionId)
      {
         // Removing an unknown id changes nothing; the list, which may be null, is pushed to the
         // SDK either way.
         shadowSessions?.Remove(sessionId);

         HorizonServer.CollaborationSessions = shadowSessions;
      }

      public bool ContainsShadowSession(string sessionId)
      {
         return shadowSessions?.Contains(sessionId) ?? false;
      }

      public void RequestGetAuthStatus()
      {
         horizonServer.RequestGetAuthStatus();
      }

      public IList<IInstallationFileInfo> GetInstallationFileInfo()
      {
         // Returns an empty list, never null, when the SDK has no installation file info.
         var infos = new List<IInstallationFileInfo>();

         var sdkInfos = horizonServer.GetInstallationFileInfo();

         if (sdkInfos != null)
         {
            foreach (var sdkInfo in sdkInfos)
            {
               infos.Add(installationFileInfoFactory.Create(sdkInfo));
            }
         }

         return infos;
      }

      /// <summary>
      /// The tunnel handlers only forward the SDK error text to the server service with this
      /// server.
      /// </summary>
      private void OnTunnelNetworkInterrupted(string error)
      {
         serverService.TunnelNetworkInterrupted(this, error);
      }

      private void OnTunnelSocketError(string error)
      {
         serverService.TunnelSocketError(this, error);
      }

      private void OnTunnelDisconnectAndLogOff(string error)
      {
         serverService.TunnelDisconnectAndLogOff(this, error);
      }
   }
}
