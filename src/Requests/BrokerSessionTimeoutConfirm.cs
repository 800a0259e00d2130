/*
 * A server action that, when invoked, publishes a broker timeout event carrying its server and
 * message for subscribers to handle. It carries no entitlement action or parametric preference,
 * and Invoke always reports success.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Models.Requests {
  internal class BrokerSessionTimeoutConfirm : IServerAction {
    private readonly Prism.Events.IEventAggregator eventAggregator;
    public IServer Server { get; private set; }
    public IEntitlementAction EntitlementAction { get => null; }
    public IParametricPreference ParametricPreference { get => null; }
    public string Message { get; private set; }

    /// <summary>
    /// New event arguments are built on each call, so invoking twice publishes twice.
    /// </summary>
    public bool Invoke () {
      eventAggregator.GetEvent<BrokerTimeoutEvent>().Publish( new BrokerTimeoutEventArgs() {
        Server = this.Server,
        Message = this.Message
      });
      return true;
    }

    public BrokerSessionTimeoutConfirm ( IServer server, Prism.Events.IEventAggregator eventAggregator, string message ) {
      this.eventAggregator = eventAggregator;
      this.Server = server;
      this.Message = message;
    }
  }
}
