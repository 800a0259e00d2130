using Microsoft.Extensions.Logging;
using Prism.Events;
using System.Collections.Concurrent;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule
{
    /// <summary>
    /// Launches the requests that carry URI parameters or are marked high priority (deep links,
    /// partner-app launches, launches put off until re-authentication), one per Execute.
    /// The scheduler never frees it, so it takes new requests after a Cancel.
    /// </summary>
    public class ParametricLaunchHandler : EnforcedLaunchHandler
    {
        // The requested launches, in arrival order.
        private readonly ConcurrentQueue<IEntitlementAction> launchRequests = new ConcurrentQueue<IEntitlementAction>();

        // The launch to run in this pass.
        private IEntitlementAction launchRequest;

        /// <summary>
        /// Constructor of <see cref="ParametricLaunchHandler"/>. It is built inside the
        /// server's constructor, so it must not call into the server. The policies and
        /// the aggregator are not needed here.
        /// </summary>
        public ParametricLaunchHandler(ILogger logger, IServer server, IServerService serverService, IGroupPolicies groupPolicies, IEventAggregator eventAggregator) :
            base(logger, server, serverService)
        {
        }

        /// <summary>
        /// Queue a launch request.
        /// </summary>
        public void RequestLaunch(IEntitlementAction action)
        {
            logger.For().Debug("{Handler} Request launch for '{Entitlement}'.", GetType().Name, action.Entitlement);
            this.launchRequests.Enqueue(action);
            this.IsDone = false;
        }

        /// <summary>
        /// Take the next queued request.
        /// </summary>
        protected override void Prepare()
        {
            this.launchRequests.TryDequeue(out this.launchRequest);
        }

        /// <summary>
        /// Execute the taken request.
        /// </summary>
        /// <returns>It returns false if there is no launch request, otherwise it returns true.</returns>
        protected override bool Handle()
        {
            if (this.launchRequest == null)
            {
                this.IsDone = true;
                return false;
            }
            logger.LogDebug(GetType().Name + " Handle launch for " + this.launchRequest.Entitlement + "!");

            this.launchRequest.Execute(server);
            this.launchRequest = null;

            this.IsDone = this.launchRequests.IsEmpty;
            return true;
        }

        /// <summary>
        /// Cancel current launch.
        /// </summary>
        /// <param name="isReAuthentication">Indicates whether the reauthentication is the reason to cancel the launch.</param>
        public override void Cancel(bool isReAuthentication = false)
        {
            // Only a cancelled re-authentication drops the queued launches; a plain cancel keeps
            // them for a later pass.
            if (isReAuthentication)
            {
                this.launchRequests.Clear();
            }
            this.IsDone = this.launchRequests.IsEmpty;
        }
    }
}
