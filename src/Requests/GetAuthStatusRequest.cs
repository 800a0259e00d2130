/*
 * Asks the server for its authentication status; it targets no entitlement and always reports
 * success.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.Requests {
  public class GetAuthStatusRequest : IEntitlementAction {
    public string Entitlement => null;

    public bool Execute ( IServer server ) {
      server.RequestGetAuthStatus();
      return true;
    }
  }
}
