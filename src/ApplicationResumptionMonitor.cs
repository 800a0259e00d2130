/*
 * Watches one server's events to decide whether previously open applications should be reopened.
 * The constructor subscribes to four Prism events, and each handler ignores events for another
 * server or while IsEnabled is false. An OpenApplicationsEvent, or a qualifying application
 * session connecting, moves the status from Init to WaitLaunchItems and asks the server to refresh
 * its launch items. A later EntitlementLoadedEvent then publishes StartAppResumptionEvent unless
 * an app launch is still awaited. While the status stays Init, loading entitlements records
 * instead whether resumable items exist, which ShouldShowResumptionPrompt reads; Dispose releases
 * the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;


namespace EvteTo.Horizon.Client.Models
{
    public class ApplicationResumptionMonitor : IApplicationResumptionMonitor
    {
        private readonly ILogger logger;
        private readonly IPreference preference;
        private readonly IEventAggregator eventAggregator;
        private IServer server;
        /// <summary>
        /// Starts at Init, and SetState only ever moves it to WaitLaunchItems in this class.
        /// </summary>
        private AppResumptionStatus status;
        /// <summary>
        /// Computed only in OnEntitlementLoaded, while status is Init and no resumption was started
        /// there: true when any entitlement is an application session with remotable assets.
        /// </summary>
        private bool hasPendingItems;
        /// <summary>
        /// While true, OnEntitlementLoaded will not publish StartAppResumptionEvent;
        /// OnSessionConnected clears it when a non-prelaunch application session connects.
        /// </summary>
        private bool isWaitingAppLaunched;
        private bool shouldAutoOpenApps;
        private bool disposed = false;
        private bool isEnabled;
        /// <summary>
        /// This setter and the next two log the new value. The handlers read the backing fields
        /// when an event arrives, so a change applies from the next event on.
        /// </summary>
        public bool IsWaitingAppLaunched
        {
            get
            {
                return isWaitingAppLaunched;
            }
            set
            {
                isWaitingAppLaunched = value;
                logger.For().Debug($"Application resumption monitor sets isWaitingAppLaunched to {isWaitingAppLaunched}");
            }
        }
        public bool ShouldAutoOpenApps
        {
            get
            {
                return shouldAutoOpenApps;
            }
            set
            {
                shouldAutoOpenApps = value;
                logger.For().Debug($"Application resumption monitor sets shouldAutoOpenApps to {shouldAutoOpenApps}");
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                logger.For().Debug($"Application resumption monitor sets isEnabled to {isEnabled}");
            }
        }

        /// <summary>
        /// Held so that Dispose can dispose each token, which removes the matching subscription.
        /// </summary>
        List<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();

        public ApplicationResumptionMonitor(ILogger logger, IPreference preference, IEventAggregator eventAggregator, IServer server, bool isEnabled)
        {
            this.logger = logger;
            this.preference = preference;
            this.eventAggregator = eventAggregator;
            this.server = server;
            this.isEnabled = isEnabled;
            status = AppResumptionStatus.Init;
            hasPendingItems = false;
            isWaitingAppLaunched = false;
            shouldAutoOpenApps = true;

            // PublisherThread runs each handler on the thread that publishes the event.
            subscriptionTokens.Add(this.eventAggregator.GetEvent<EntitlementLoadedEvent>().Subscribe(OnEntitlementLoaded, ThreadOption.PublisherThread));
            subscriptionTokens.Add(this.eventAggregator.GetEvent<OpenApplicationsEvent>().Subscribe(OnOpenApplications, ThreadOption.PublisherThread));
            subscriptionTokens.Add(this.eventAggregator.GetEvent<SessionConnectedEvent>().Subscribe(OnSessionConnected, ThreadOption.PublisherThread));
            subscriptionTokens.Add(this.eventAggregator.GetEvent<ResetApplicationsEvent>().Subscribe(OnResetApps, ThreadOption.PublisherThread));

            this.logger.For().Debug($"Application resumption is created. isEnabled is {isEnabled}");
        }

        private void OnEntitlementLoaded(IServer server)
        {
            if (server == this.server && isEnabled)
            {
                logger.For().Debug($"Application resumption monitor received {nameof(EntitlementLoadedEvent)}. Current Application resumption monitor is {status}");
                // Kiosk mode returns before any state or hasPendingItems update, so this event
                // starts no resumption.
                if (server.ServerConnection.Unattended)
                {
                    logger.LogDebug("No app resumption in unattended(kiosk) mode.");
                    return;
                }

                // Example: with the defaults (ShouldAutoOpenApps true, not waiting, status Init),
                // the first load publishes StartAppResumptionEvent. With ShouldAutoOpenApps false,
                // only the WaitLaunchItems status starts it, and a pending launch blocks both
                // paths.
                if (!isWaitingAppLaunched && (status == AppResumptionStatus.WaitLaunchItems || shouldAutoOpenApps))
                {
                    this.eventAggregator.GetEvent<StartAppResumptionEvent>().Publish(server);
                    logger.For().Debug("Application resumption monitor sent StartAppResumptionEvent, will be deleted");
                    return;
                }

                // Reached when resumption was not started, for example with ShouldAutoOpenApps
                // false or a launch still awaited, while the status is still Init. The result
                // feeds ShouldShowResumptionPrompt.
                if (status == AppResumptionStatus.Init)
                {
                    hasPendingItems = server.GetEntitlements().Any(item => (item.IsApplicationSession && item.HasRemotableAssests));
                    return;
                }
            }
        }

        private void OnOpenApplications(IServer server)
        {
            if (server == this.server && isEnabled)
            {
                logger.For().Debug($"Application resumption monitor received {nameof(OpenApplicationsEvent)}. Current Application resumption monitor is {status}");
                // The status changes before the refresh is requested, so an EntitlementLoadedEvent
                // handled after this point takes the resumption branch even when
                // ShouldAutoOpenApps is false.
                SetState(AppResumptionStatus.WaitLaunchItems);
                server.RequestRefreshLaunchItemList(true);
            }
        }

        private void OnSessionConnected(ISession session)
        {
            if (server == session?.Server && isEnabled)
            {
                logger.For().Debug($"Application resumption monitor received {nameof(SessionConnectedEvent)}. Current Application resumption monitor is {status}");
                // Only a single-launch, non-prelaunch application session that connects while the
                // status is still Init triggers the refresh and the state change; later
                // connections leave the status alone.
                if (session.IsApplication && !session.IsMultiLaunchMode && !session.InPrelaunchMode && status == AppResumptionStatus.Init)
                {
                    server.RequestRefreshLaunchItemList(true);
                    SetState(AppResumptionStatus.WaitLaunchItems);
                }
                // This applies to multi-launch sessions too: any connected non-prelaunch
                // application session ends the wait for a launch.
                if (session.IsApplication && !session.InPrelaunchMode)
                {
                    isWaitingAppLaunched = false;
                }
            }
        }
        
        private void OnResetApps(IServer server)
        {
            if (server == this.server && isEnabled)
            {
                logger.For().Debug($"Application resumption monitor receive {nameof(ResetApplicationsEvent)}. Current Application resumption monitor is {status}, will be deleted");
                // Only forwards the cancellation; the status, hasPendingItems and the waiting flag
                // are left unchanged.
                eventAggregator.GetEvent<CancelAppResumptionEvent>().Publish(server);
            }
        }

        private void SetState(AppResumptionStatus nextStatus)
        {
            logger.For().Debug($"Application resumption state from {status} to {nextStatus}");
            status = nextStatus;
        }

        // This method should be idempotent without changing state
        public bool ShouldShowResumptionPrompt()
        {
            // Example: enabled, pending items found, status still Init and the server set to AskMe
            // yields true. Once OpenApplicationsEvent moves the status to WaitLaunchItems, it
            // returns false.
            return isEnabled && hasPendingItems && status == AppResumptionStatus.Init && server.AppReconnectBehavior == ApplicationReconnectBehavior.AskMe;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls do nothing.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // The tokens are disposed and then the list is cleared, so the handlers stop
                // receiving events.
                subscriptionTokens.ForEach(token => token.Dispose());
                subscriptionTokens.Clear();
                logger.For().Debug("Application resumption monitor is disposing");
            }

            disposed = true;
        }
    }
}
