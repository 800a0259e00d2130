using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule
{
    /// <summary>
    /// Implements Requests Launch behavior based on GPO Configuration.
    /// </summary>
    public class GPOLockedLaunchHandler : EnforcedLaunchHandler
    {
        // The group policies.
        private readonly IGroupPolicies groupPolicies;

        // This is the launch request.
        private IEntitlementAction launchRequest;

        /// <summary>
        /// Constructor of <see cref="GPOLockedLaunchHandler"/>.
        /// </summary>
        public GPOLockedLaunchHandler(ILogger logger, IServer server, IServerService serverService, IGroupPolicies groupPolicies) :
            base(logger, server, serverService)
        {
            this.groupPolicies = groupPolicies;
        }

        /// <summary>
        /// Create the request for the desktop locked by group policy.
        /// </summary>
        protected override void Prepare()
        {
            // A null desktop name means no policy lock; an empty name is not treated as null and
            // still creates a request.
            if (groupPolicies.DesktopName != null)
            {
                // Both flags are set before the launch request is built, so the policy launch runs
                // with background mode enforced.
                serverService.IsBackgroundEnforced = true;
                serverService.IsBackground = true;
                logger.LogDebug("GPOLockedLaunchHandler Request launch for " + groupPolicies.DesktopName + "!");
                this.launchRequest = new EntitlementLaunchRequest(this.serverService) { Entitlement = groupPolicies.DesktopName };
            }
        }

        /// <summary>
        /// Execute the requested Launch.
        /// </summary>
        /// <returns>It returns false if there is no launch request, otherwise it returns true.</returns>
        protected override bool Handle()
        {
            if (this.launchRequest == null)
            {
                logger.LogDebug("GPOLockedLaunchHandler No Action required!");
                this.IsDone = true;
                return false;
            }

            logger.LogDebug("GPOLockedLaunchHandler Handle launch for " + this.launchRequest.Entitlement + "!");
            this.launchRequest.Execute(server);
            // Dropping the request after one run keeps repeated Process calls from launching the
            // same desktop again.
            this.launchRequest = null;

            this.IsDone = true;
            return true;
        }

        /// <summary>
        /// Cancel current launch.
        /// </summary>
        /// <param name="isReAuthentication">Indicates whether the reauthentication is the reason to cancel the launch.</param>
        public override void Cancel(bool isReAuthentication = false)
        {
            // The reauthentication flag is ignored here; a cancel always just marks the handler
            // done and drops the request.
            base.Cancel(false);
            launchRequest = null;
        }
    }
}
