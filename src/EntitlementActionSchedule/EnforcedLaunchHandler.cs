using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule
{
    /// <summary>
    /// Base class of enforced launch handler, used to used defined launch.
    /// </summary>
    public abstract class EnforcedLaunchHandler
    {
        /// <summary>
        /// Logger object.
        /// </summary>
        protected readonly ILogger logger;

        /// <summary>
        /// Associated remote server object of current scheduler.
        /// </summary>
        protected readonly IServer server;

        /// <summary>
        /// Server service for all the servers.
        /// </summary>
        protected readonly IServerService serverService;

        /// <summary>
        /// Prepare preconditions.
        /// </summary>
        protected abstract void Prepare();

        /// <summary>
        /// Execute the Action.
        /// </summary>
        /// <returns>It returns false if the start is into logging in phase, otherwise it returns true.</returns>
        protected abstract bool Handle();

        /// <summary>
        /// Constructor of <see cref="EnforcedLaunchHandler"/>.
        /// </summary>
        public EnforcedLaunchHandler(ILogger logger, IServer server, IServerService serverService)
        {
            this.logger = logger;
            this.server = server;
            this.serverService = serverService;
        }

        /// <summary>
        /// Indicates whether the handle is done.
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// Execute selected launch.
        /// </summary>
        /// <returns>It returns false if the start is into logging in phase, otherwise it returns true.</returns>
        public bool Execute()
        {
            // Prepare always runs right before Handle, so each Execute decides again from the
            // current server and policy state.
            this.Prepare();

            return this.Handle();
        }

        /// <summary>
        /// Cancel current launch.
        /// </summary>
        /// <param name="isReAuthentication">Indicates whether the reauthentication is the reason to cancel the launch.</param>
        public virtual void Cancel(bool isReAuthentication = false)
        {
            // Cancelling only marks the handler done; subclasses also drop any request they hold.
            this.IsDone = true;
        }
    }
}
