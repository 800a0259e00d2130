using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule
{
    /// <summary>
    /// Launches the entitlements the user asked for, one per Execute, queued and cancelled as the
    /// parametric requests are.
    /// </summary>
    public class UserManualLaunchHandler : ParametricLaunchHandler
    {
        /// <summary>
        /// Constructor of <see cref="UserManualLaunchHandler"/>.
        /// </summary>
        public UserManualLaunchHandler(ILogger logger, IServer server, IServerService serverService, IGroupPolicies groupPolicies, IEventAggregator eventAggregator) :
            base(logger, server, serverService, groupPolicies, eventAggregator)
        {
        }
    }
}
