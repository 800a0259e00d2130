using System.Linq;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Models.Emitters
{
    /// <summary>
    /// Resets a server's application sessions once the entitlement refresh requested just before
    /// has arrived. It learns the server from that event, so it relies on one server being
    /// connected at a time.
    /// </summary>
    public class ResetApplicationSessionEmitter
    {
        private readonly IEventAggregator eventAggregator;
        private SubscriptionToken entitlementLoadedToken;

        public ResetApplicationSessionEmitter(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Set by the caller before <see cref="ResetApplicationSessions"/>; cleared when the reset is done.
        /// </summary>
        public bool IsInProcess { get; set; }

        public void ResetApplicationSessions()
        {
            entitlementLoadedToken?.Dispose();
            entitlementLoadedToken = eventAggregator.GetEvent<EntitlementLoadedEvent>()
                .Subscribe(OnEntitlementLoaded, ThreadOption.PublisherThread, true);
        }

        private void OnEntitlementLoaded(IServer server)
        {
            entitlementLoadedToken?.Dispose();
            entitlementLoadedToken = null;

            // The resumption monitor cancels resumption before the sessions go away.
            eventAggregator.GetEvent<ResetApplicationsEvent>().Publish(server);
            foreach (var entitlement in server.GetEntitlements().Where(e => e.IsApplicationSession))
            {
                server.ResetAppSession(entitlement.SessionId);
            }

            IsInProcess = false;
        }
    }
}
