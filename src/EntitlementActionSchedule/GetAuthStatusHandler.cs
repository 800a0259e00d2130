using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Requests;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule
{
    /// <summary>
    /// This handler used to handle the get authentication status requests.
    /// </summary>
    public class GetAuthStatusHandler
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
        /// GetAuthStatusDoneEvent event handler.
        /// </summary>
        private SubscriptionToken eventToken;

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
                this.eventToken.Dispose();
                logger.For().Trace("Disposing GetAuthStatusHandler.");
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
        /// The constructor to init this handler.
        /// </summary>
        public GetAuthStatusHandler(ILogger logger, IServer server, IEventAggregator eventAggregator)
        {
            this.logger = logger;
            this.server = server;
            this.eventAggregator = eventAggregator;
            this.eventToken = this.eventAggregator.GetEvent<GetAuthStatusDoneEvent>().Subscribe(GetAuthStatusDone, ThreadOption.UIThread, true);
        }

        /// <summary>
        /// To indicate whether get authentication status action is in progress.
        /// </summary>
        private bool inProgress;

        /// <summary>
        /// store the request.
        /// </summary>
        private GetAuthStatusRequest request;

        /// <summary>
        /// Execute the get athentication status action.
        /// </summary>
        internal bool Execute()
        {
            // Returning true while in progress makes the scheduler hold all other work until the
            // done event arrives.
            if (inProgress)
            {
                return true;
            }

            if (request == null)
            {
                return false;
            }

            logger.For().Debug("GetAuthStatus request is sent to {ServerURL}.", server.Uri);
            inProgress = true;
            request.Execute(server);
            return true;
        }

        /// <summary>
        /// Reqeust an action, here we just process those get authentication status requests.
        /// </summary>
        internal void RequestAction(IEntitlementAction action)
        {
            if (!(action is GetAuthStatusRequest request))
            {
                return;
            }

            // Status checks are dropped while the server is not logged in, so there is no session
            // to query.
            if (!this.server.IsLoggedIn)
            {
                logger.For().Debug("Ignore GetAuthStatus request due to {ServerURL} is not logged in.", server.Uri);
                return;
            }

            // At most one request is kept; later ones are dropped until the current one completes.
            if (this.request == null)
            {
                logger.For().Debug("GetAuthStatus request is enqueued to {ServerURL}.", server.Uri);
                this.request = request;
            }
            else
            {
                logger.For().Debug("Ignore the GetAuthStatus request due to there is alreay one in {ServerURL}.", server.Uri);
            }
        }

        /// <summary>
        /// It will let the handler know one get authentication status done.
        /// </summary>
        private void GetAuthStatusDone(IServer server)
        {
            // The done event is global, so events for other servers are ignored.
            if (this.server != server)
            {
                return;
            }

            logger.For().Debug("GetAuthStatus request is done in {ServerURL}.", server.Uri);
            // Both fields are cleared, so a later request can be accepted and sent again.
            this.inProgress = false;
            this.request = null;

            // Once the server's authentication status is recovered/initialized, if there is previously pending other requests, then resubmit it.
            this.eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(server);
        }
    }
}
