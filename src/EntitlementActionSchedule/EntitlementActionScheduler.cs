using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule
{
    /// <summary>
    /// This is the scheduler of user-launched actions.
    /// It is used to handle user-launch request and refilter actions.
    /// It is defended with special-purposed decorator.
    /// </summary>
    public class EntitlementActionScheduler : IEntitlementActionScheduler, IDisposable
    {
        /// <summary>
        /// Logger object.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Associated remote server object of current scheduler.
        /// </summary>
        private readonly IServer server;

        /// <summary>
        /// Object of Group Polocies.
        /// </summary>
        private readonly IGroupPolicies groupPolicies;

        /// <summary>
        /// The event aggregator to handler events globally.
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// The server service that is used to handle all the servers.
        /// </summary>
        private readonly IServerService serverService;

        /// <summary>
        /// The event subscription tokens, used to handle events subscription.
        /// </summary>
        protected List<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();

        /// <summary>
        /// A list to contain all the refreshment requests in scheduled order.
        /// </summary>
        private EntitlementRefreshHandler entitlementRefreshHandler;

        /// <summary>
        /// A list to contain all the general actions in schedued order.
        /// </summary>
        private ConcurrentQueue<IEntitlementAction> generalActions = new ConcurrentQueue<IEntitlementAction>();

        // Handlers to handle enforced launch request in defined order.
        private GPOLockedLaunchHandler gpoLockedLaunchHandler;
        /// <summary>
        /// The order of these fields matches the order Process tries them; only the GPO and single
        /// auto launch handlers cancel the rest when they fire.
        /// </summary>
        private SingleAutoLaunchHandler singleAutoLaunchHandler;
        private ParametricLaunchHandler parametricLaunchHandler;
        private UserManualLaunchHandler userManualLaunchHandler;
        private DesktopAutoLaunchHandler desktopAutoLaunchHandler;
        private AutoResumptionLaunchHandler autoResumptionLaunchHandler;
        private AutoPreLaunchHandler autoPreLaunchHandler;
        private GetAuthStatusHandler getAuthStatusHandler;

        // To detect redundant calls.
        private bool disposed;

        /// <summary>
        /// Constructor with its associated server.
        /// </summary>
        public EntitlementActionScheduler(
            ILogger logger,
            IServer server,
            IGroupPolicies groupPolicies,
            IEventAggregator eventAggregator,
            IServerService serverService
            )
        {
            this.logger = logger;
            this.server = server;
            this.groupPolicies = groupPolicies;
            this.eventAggregator = eventAggregator;
            this.serverService = serverService;

            // The parametric handler is built once here and never rebuilt by Start, so its
            // requests outlive a Stop and Start.
            parametricLaunchHandler = new ParametricLaunchHandler(logger, server, serverService, groupPolicies, eventAggregator);
        }

        /// <summary>
        /// Init the scheduler.
        /// </summary>
        public void Start()
        {
            // Stop runs first so a repeated Start does not leave duplicate subscriptions or a
            // second refresh handler.
            Stop();

            logger.For().Debug("EntitlementActionScheduler is starting ...");

            this.entitlementRefreshHandler = new EntitlementRefreshHandler(logger, this.server, this.eventAggregator);
            gpoLockedLaunchHandler = new GPOLockedLaunchHandler(logger, this.server, serverService, groupPolicies);
            singleAutoLaunchHandler = new SingleAutoLaunchHandler(logger, this.server, serverService);
            userManualLaunchHandler = new UserManualLaunchHandler(logger, this.server, serverService, groupPolicies, eventAggregator);
            desktopAutoLaunchHandler = new DesktopAutoLaunchHandler(logger, this.server, serverService);
            autoResumptionLaunchHandler = new AutoResumptionLaunchHandler(logger, this.server, serverService);
            autoPreLaunchHandler = new AutoPreLaunchHandler(logger, this.server, serverService);
            // The replaced handler is disposed, or it would keep answering the done event.
            this.getAuthStatusHandler?.Dispose();
            this.getAuthStatusHandler = new GetAuthStatusHandler(logger, this.server, this.eventAggregator);

            bool keepAlive = true;

            // Every handler filters on the server because the events are global and each server
            // has its own scheduler.
            this.subscriptionTokens.Add(this.eventAggregator.GetEvent<EntitlementPostLoadedEvent>().Subscribe(s =>
            {
                // each server has its own entitlement scheduler.
                // so check whether the request is matched for the server.
                if (s != this.server)
                    return;
                logger.For().Debug("The server {ServerUri} received {EventName}.", this.server.Uri, nameof(EntitlementLoadedEvent));
                // The finished refresh is removed from the queue before Process runs, otherwise
                // Process would run the same refresh again.
                this.entitlementRefreshHandler?.RefreshDone(this.server);
                Process();
            }, ThreadOption.UIThread, keepAlive));
            this.subscriptionTokens.Add(this.eventAggregator.GetEvent<SessionConnectedEvent>().Subscribe(session =>
            {
                // each server has its own entitlement scheduler.
                // so check whether the request is matched for the server.
                if (session?.Server != this.server)
                    return;
                logger.For().Debug("The server {ServerUri} received {EventName}.", this.server.Uri, nameof(SessionConnectedEvent));
                Process();
            }, ThreadOption.UIThread, keepAlive));
            this.subscriptionTokens.Add(this.eventAggregator.GetEvent<PrelaunchFailedEvent>().Subscribe(args =>
            {
                // each server has its own entitlement scheduler.
                // so check whether the request is matched for the server.
                if (args.Server != this.server)
                {
                    return;
                }
                logger.For().Debug("The server {ServerUri} received {EventName}.", this.server.Uri, nameof(PrelaunchFailedEvent));
                Process();
            }, ThreadOption.UIThread, keepAlive));
            this.subscriptionTokens.Add(this.eventAggregator.GetEvent<EntitlementRequestEvent>().Subscribe(s =>
            {
                // each server has its own entitlement scheduler.
                // so check whether the request is matched for the server.
                if (s != this.server)
                    return;
                logger.For().Debug("The server {ServerUri} received {EventName}.", this.server.Uri, nameof(EntitlementRequestEvent));
                Process();
            }, ThreadOption.UIThread, keepAlive));
            this.subscriptionTokens.Add(this.eventAggregator.GetEvent<EntitlementRefreshEvent>().Subscribe(s =>
            {
                // each server has its own entitlement scheduler.
                // so check whether the request is matched for the server.
                if (s != this.server)
                {
                    return;
                }
                logger.For().Debug("The server {ServerUri} received {EventName}.", this.server.Uri, nameof(EntitlementRefreshEvent));
                Process();
            }, ThreadOption.UIThread, keepAlive));
            this.subscriptionTokens.Add(this.eventAggregator.GetEvent<StartAppResumptionEvent>().Subscribe(s =>
            {
                // each server has its own entitlement scheduler.
                // so check whether the request is matched for the server.
                if (s != this.server)
                {
                    return;
                }

                logger.For().Debug("The server {ServerUri} received {EventName}.", this.server.Uri, nameof(StartAppResumptionEvent));
                // Resumption is armed only if it has not started yet, so a repeated start event
                // does not restart it.
                if (this.autoResumptionLaunchHandler != null && !this.autoResumptionLaunchHandler.Started)
                {
                    this.autoResumptionLaunchHandler.IsReadyToStart = true;
                }
                Process();
            }, ThreadOption.UIThread, keepAlive));
            this.subscriptionTokens.Add(this.eventAggregator.GetEvent<CancelAppResumptionEvent>().Subscribe(s =>
            {
                // each server has its own entitlement scheduler.
                // so check whether the request is matched for the server.
                if (s != this.server)
                {
                    return;
                }
                logger.For().Debug("The server {ServerUri} received {EventName}.", this.server.Uri, nameof(CancelAppResumptionEvent));
                // Cancel marks the handler done, and the flags are reset so a later start event
                // can arm resumption again.
                this.autoResumptionLaunchHandler?.Cancel();
                if (this.autoResumptionLaunchHandler != null)
                {
                    this.autoResumptionLaunchHandler.IsReadyToStart = false;
                    this.autoResumptionLaunchHandler.Started = false;
                }
            }, ThreadOption.UIThread, keepAlive));

            logger.For().Debug("EntitlementActionScheduler started.");
        }

        /// <summary>
        /// Terminate it and reinit it if necessary.
        /// </summary>
        public void Stop()
        {
            // Only the refresh handler is disposed here; the other handlers keep their state until
            // Start replaces them.
            this.entitlementRefreshHandler?.Dispose();
            this.entitlementRefreshHandler = null;

            this.subscriptionTokens.ForEach(token => token.Dispose());
            subscriptionTokens.Clear();

            logger.For().Debug("EntitlementActionScheduler stopped.");
        }

        /// <summary>
        /// Process the scheduled actions.
        /// </summary>
        public void Process()
        {
            // Refreshes are held back while a launch is pending, so a refresh does not replace the
            // list under a launch in progress.
            if (!this.server.HasPendingLaunch)
            {
                if (this.entitlementRefreshHandler?.Execute() == true)
                {
                    logger.For().Debug("There is pending refresh request, other actions have to wait.");
                    return;
                }
            }
            // While an authentication status check is outstanding, no other work runs; the done
            // event publishes a request event that calls Process again.
            if (this.getAuthStatusHandler?.Execute() == true)
            {
                logger.For().Debug("There get authentication status request is in progress, other actions have to wait.");
                return;
            }
            // During a pending launch only one queued general action runs; enforced launches wait
            // for a later pass.
            if (this.server.HasPendingLaunch)
            {
                ExecuteGeneralActions();
                return;
            }
            if (this.gpoLockedLaunchHandler?.Execute() == true)
            {
                // A GPO locked launch overrides all other launches, so every handler's pending
                // launch is cancelled.
                CancelLaunch(false);
            }
            if (this.singleAutoLaunchHandler?.Execute() == true)
            {
                CancelLaunch(false);
            }
            // Handlers that finished or were cancelled above are freed, so the chain below skips
            // them through the null checks.
            Clear();
            // Short-circuit evaluation means at most one of these launches fires per pass, in this
            // priority order.
            if (this.parametricLaunchHandler?.Execute() == true ||
                this.userManualLaunchHandler?.Execute() == true ||
                this.desktopAutoLaunchHandler?.Execute() == true ||
                this.autoResumptionLaunchHandler?.Execute() == true ||
                this.autoPreLaunchHandler?.Execute() == true)
            {
                logger.For().Debug("EntitlementActionScheduler Process succeeds.");
            }
            else
            {
                logger.For().Debug("EntitlementActionScheduler Process ends.");
            }
            // Clearing again frees handlers that became done in the chain above.
            Clear();
            // Each pass runs at most one general action, even when more are queued.
            ExecuteGeneralActions();
        }

        /// <summary>
        /// Clear free.
        /// </summary>
        private void Clear()
        {
            // The parametric, user manual and resumption handlers are never freed here, because
            // they can take new requests later.
            if (gpoLockedLaunchHandler?.IsDone == true)
            {
                logger.For().Debug("GPOLockedLaunchHandler freed!");
                gpoLockedLaunchHandler = null;
            }
            if (this.singleAutoLaunchHandler?.IsDone == true)
            {
                logger.For().Debug("SingleAutoLaunchHandler freed!");
                singleAutoLaunchHandler = null;
            }
            if (this.desktopAutoLaunchHandler?.IsDone == true)
            {
                logger.For().Debug("DesktopAutoLaunchHandler freed!");
                desktopAutoLaunchHandler = null;
            }
            if (this.autoPreLaunchHandler?.IsDone == true)
            {
                logger.For().Debug("AutoPreLaunchHandler freed!");
                autoPreLaunchHandler = null;
            }
        }

        /// <summary>
        /// Cancels all of current actions.
        /// </summary>
        /// <param name="isReAuthentication"> Indicates whether the reauthentication is the reason to cancel all actions in this scheduler.</param>
        public void CancelAll(bool isReAuthentication = false)
        {
            generalActions?.Clear();
            this.CancelLaunch(isReAuthentication);
        }

        /// <summary>
        /// Cancels all of current actions.
        /// </summary>
        /// <param name="isReAuthentication"> Indicates whether the reauthentication is the reason to cancel all actions in this scheduler.</param>
        internal void CancelLaunch(bool isReAuthentication = false)
        {
            gpoLockedLaunchHandler?.Cancel(isReAuthentication);
            singleAutoLaunchHandler?.Cancel(isReAuthentication);
            parametricLaunchHandler?.Cancel(isReAuthentication);
            userManualLaunchHandler?.Cancel(isReAuthentication);
            desktopAutoLaunchHandler?.Cancel(isReAuthentication);
            autoResumptionLaunchHandler?.Cancel(isReAuthentication);
            autoPreLaunchHandler?.Cancel(isReAuthentication);
        }

        /// <summary>
        /// Requests an action, the scheduler will handle the action according its type.
        /// 1. EntitlementLaunchRequest: it will categorize the actions.
        /// 2. EntitlementRefreshRequest: it will refresh the entitlement.
        /// 3. GetAuthStatusRequest.
        /// 4. Any other action: it is queued as a general action.
        /// </summary>
        public void RequestAction(IEntitlementAction action)
        {
            if (action is EntitlementLaunchRequest launchRequest)
            {
                // Requests carrying URI parameters or marked high priority go to the parametric
                // handler, which the chain tries ahead of user launches.
                if ((launchRequest.ParametricPreference != null) || launchRequest.HighPriority)
                {
                    parametricLaunchHandler?.RequestLaunch(action);
                }
                else
                {
                    userManualLaunchHandler?.RequestLaunch(action);
                }
            }
            else if (action is EntitlementRefreshRequest)
            {
                // This line uses the refresh handler without a null check, so it relies on Start
                // having been called.
                this.entitlementRefreshHandler.RequestAction(action);
            }
            else if (action is GetAuthStatusRequest)
            {
                this.getAuthStatusHandler?.RequestAction(action);
            }
            else
            {
                logger.For().Debug("Server Request general action for '{Entitlement}'", action.Entitlement);
                this.generalActions.Enqueue(action);
            }
        }

        /// <summary>
        /// Execute the general actions and remove handled action.
        /// </summary>
        internal void ExecuteGeneralActions()
        {
            logger.For().Debug("Server process non-launch requests");
            if (this.generalActions.TryDequeue(out var action))
            {
                // Actions with no entitlement are dequeued and dropped without running.
                if (string.IsNullOrEmpty(action.Entitlement))
                {
                    return;
                }
                logger.For().Debug("Server handle non-launch for '{Entitlement}'.", action.Entitlement);
                if (!action.Execute(server))
                {
                    logger.For().Error("Server fails to handle non-launch for '{Entitlement}'.", action.Entitlement);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first one.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.Stop();
            }

            this.disposed = true;
        }

        // IDisposable
        public void Dispose()
        {
            this.Dispose(true);
        }
    }
}
