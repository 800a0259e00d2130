using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule
{
    /// <summary>
    /// Implements single auto connect: when it is enabled and the server offers exactly one
    /// entitlement, that entitlement is launched once per Start.
    /// </summary>
    public class SingleAutoLaunchHandler : EnforcedLaunchHandler
    {
        // The only entitlement, to launch.
        private IEntitlementAction launchRequest;

        /// <summary>
        /// Constructor of <see cref="SingleAutoLaunchHandler"/>.
        /// </summary>
        public SingleAutoLaunchHandler(ILogger logger, IServer server, IServerService serverService) :
            base(logger, server, serverService)
        {
        }

        /// <summary>
        /// Determines whether there is a single entitlement to auto launch.
        /// </summary>
        protected override void Prepare()
        {
            if (!this.server.SingleAutoConnectEnabled)
            {
                return;
            }
            // As for desktop auto connect, an entitlement named by URI parameters takes over.
            if (!string.IsNullOrEmpty(this.server.ParametricPreference?.Entitlement))
            {
                logger.For().Debug("Single auto connect is suppressed due to entitlement {entitlement} specified.", this.server.ParametricPreference?.Entitlement);
                return;
            }
            var entitlements = this.server.GetEntitlements();
            if (entitlements.Count == 1)
            {
                logger.For().Debug("Single auto connect requested for {Entitlement}.", entitlements[0].Name);
                this.launchRequest = new EntitlementLaunchRequest(serverService) { Entitlement = entitlements[0].Id };
            }
        }

        /// <summary>
        /// Execute the launch of the single entitlement.
        /// </summary>
        /// <returns>It returns false if there is nothing to launch, otherwise it returns true.</returns>
        protected override bool Handle()
        {
            // Done either way, so the scheduler frees it and single auto connect is tried only
            // once per Start.
            this.IsDone = true;
            if (this.launchRequest == null)
            {
                return false;
            }
            logger.LogDebug("SingleAutoLaunchHandler Handle launch for " + this.launchRequest.Entitlement + "!");

            this.launchRequest.Execute(server);
            this.launchRequest = null;
            return true;
        }

        /// <summary>
        /// Cancel current launch.
        /// </summary>
        /// <param name="isReAuthentication">Indicates whether the reauthentication is the reason to cancel the launch.</param>
        public override void Cancel(bool isReAuthentication = false)
        {
            base.Cancel(false);
            launchRequest = null;
        }
    }
}
