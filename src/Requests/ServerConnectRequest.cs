/*
 * A server action that hands itself to the server service to connect and returns that service's
 * result. The optional preference and follow-up entitlement action travel with it for the service
 * to read.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.Requests {
  public class ServerConnectRequest : IServerAction {
    public IServer Server { get; private set; }
    private readonly IServerService serverService;
    #nullable enable
    public IParametricPreference? ParametricPreference { get; set; }
    public IEntitlementAction? EntitlementAction { get; set; }
    #nullable disable

    public bool Invoke () => serverService.RequestConnect( this );

    public ServerConnectRequest ( IServer server, IServerService serverService ) {
      this.serverService = serverService;
      this.Server = server;
    }
  }
}
