using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Requests;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule
{
    /// <summary>
    /// This handler used to handle the entitlements refreshment.
    /// </summary>
    public class EntitlementRefreshHandler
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
        /// The event aggregator to handler events globally.
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// To represents whether the instance is disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The dispose pattern.
        /// </summary>
        /// <param name="disposing"> if it is true then this method will operate .</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Free managed resources.
                subscriptionTokens.ForEach(token => token.Dispose());
                subscriptionTokens.Clear();
                logger.For().Debug("Disposing EntitlementRefreshHandler.");
            }

            this.disposed = true;
        }

        /// <summary>
        /// Releases the resources of this handler.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// The entitlement refreshment requests.
        /// </summary>
        private readonly ConcurrentQueue<IEntitlementAction> refreshActions = new ConcurrentQueue<IEntitlementAction>();

        /// <summary>
        /// These subscription tokens are used to handle the event subscription.
        /// </summary>
        protected List<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();

        /// <summary>
        /// The constructor to init this handler.
        /// </summary>
        public EntitlementRefreshHandler(ILogger logger, IServer server, IEventAggregator eventAggregator)
        {
            this.logger = logger;
            this.server = server;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// It will let the refresh handler know one entitlemetn refreshment done.
        /// </summary>
        public void RefreshDone(IServer server)
        {
            if (this.server != server)
            {
                return;
            }
            logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, nameof(EntitlementLoadedEvent));
            // A done event without a queued request is ignored, so an unrequested reload dequeues
            // nothing.
            if (this.refreshActions.IsEmpty)
            {
                return;
            }

            logger.For().Debug("The refresh request will be removed as refreshment done.");
            // Only the head is removed, so each load event completes one queued refresh in order.
            this.refreshActions.TryDequeue(out _);
        }

        /// <summary>
        /// Reqeust an action, here we just process those entitlement refreshment requests.
        /// </summary>
        internal void RequestAction(IEntitlementAction action)
        {
            if (!(action is EntitlementRefreshRequest request))
            {
                return;
            }

            // Forced refreshes are always queued, even duplicates; a normal one is queued only
            // when nothing is pending, since any queued refresh already reloads the list.
            if (request.Forcibly)
            {
                logger.For().Trace("Force refresh request is enqueued.");
                refreshActions.Enqueue(action);
            }
            else
            {
                if (refreshActions.IsEmpty)
                {
                    logger.For().Trace("Normal refresh request is enqueued.");
                    refreshActions.Enqueue(action);
                }
                else
                {
                    logger.For().Trace("Normal refresh request is ignored.");
                }
            }
        }

        /// <summary>
        /// Execute the refresh action.
        /// </summary>
        /// <returns>Return false if there is no refresh request, otherwise return true.</returns>
        internal bool Execute()
        {
            if (refreshActions.IsEmpty)
            {
                logger.For().Trace("There is no pending refresh request.");
                return false;
            }

            // Peek, not dequeue: the request stays queued and keeps blocking other actions until
            // RefreshDone removes it.
            if (!refreshActions.TryPeek(out var action))
            {
                logger.For().Error("Failed to peek the refresh request from the queue.");
                return false;
            }

            // Execute the entitlement refreshment request on server.
            logger.For().Info("Start the refresh request.");
            // If Process runs again before the load event, the same head request is executed
            // again.
            action.Execute(this.server);

            return true;
        }
    }
}
