using Microsoft.Extensions.Logging;
using System.Linq;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule
{
    /// <summary>
    /// Implements auto launch behavior when connecting a server,
    /// if a desktop is configured on server side to auto launch.
    /// </summary>
    public class DesktopAutoLaunchHandler : EnforcedLaunchHandler
    {
        // The desktop to launch.
        private IEntitlementAction launchRequest;

        /// <summary>
        /// Constructor of <see cref="DesktopAutoLaunchHandler"/>.
        /// </summary>
        public DesktopAutoLaunchHandler(ILogger logger, IServer server, IServerService serverService) :
            base(logger, server, serverService)
        {
        }

        /// <summary>
        /// Determines whether there is a desktop to auto launch.
        /// </summary>
        protected override void Prepare()
        {
            // An entitlement named by URI parameters takes over, so the desktop auto connect is
            // dropped for this pass and the parametric handler launches instead.
            if (!string.IsNullOrEmpty(this.server.ParametricPreference?.Entitlement))
            {
                logger.For().Debug("Auto connect to desktop is suppressed due to entitlement {entitlement} specified.", this.server.ParametricPreference?.Entitlement);
                this.launchRequest = null;
                return;
            }
            // Only the first desktop flagged for auto connect is launched; any others flagged the
            // same way are ignored.
            var entitlement = this.server.GetEntitlements().Where(item => item.IsDesktop && item.IsAutoConnect).FirstOrDefault();
            if (entitlement != null)
            {
                logger.For().Debug("Auto connect to desktop requested " + entitlement.Name + "!");

                this.launchRequest = new EntitlementLaunchRequest(serverService) { Entitlement = entitlement.Name };
            }
        }

        /// <summary>
        /// Excute the launch to auto connect to a desktop.
        /// </summary>
        /// <returns>It returns false if there is no desktop to launch, otherwise it returns true.</returns>
        protected override bool Handle()
        {
            // With nothing to launch the handler still marks itself done, so the scheduler frees
            // it and auto connect is tried only once per Start.
            if (this.launchRequest == null)
            {
                this.IsDone = true;
                return false;
            }
            logger.LogDebug("DesktopAutoLaunchHandler Handle launch for " + this.launchRequest.Entitlement + "!");

            this.launchRequest.Execute(server);
            // The request is dropped after one run so a later Process call cannot launch the same
            // desktop again.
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
            // The reauthentication flag is not passed on; cancelling always just marks this
            // handler done and drops the request.
            base.Cancel(false);
            launchRequest = null;
        }
    }
}
