/*
 * A server action that publishes a not-in-compliance error event carrying its server and error
 * text, and always reports success. It has no entitlement action or parametric preference.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Models.Requests {
  class ServerNotInComplianceConfirm : IServerAction {
    private readonly Prism.Events.IEventAggregator eventAggregator;
    public IServer Server { get; private set; }
    public IEntitlementAction EntitlementAction { get => null; }
    public IParametricPreference ParametricPreference { get => null; }
    /// <summary>
    /// The error text is set only in the constructor and read only by Invoke.
    /// </summary>
    private string error;

    public bool Invoke () {
      eventAggregator.GetEvent<NotInComplianceErrorEvent>().Publish( new NotInComplianceErrorEventArgs() { ErrorMessage = this.error, Server = this.Server } );
      return true;
    }

    public ServerNotInComplianceConfirm ( IServer server, string error, Prism.Events.IEventAggregator eventAggregator ) {
      this.eventAggregator = eventAggregator;
      this.error = error;
      this.Server = server;
    }
  }
}
