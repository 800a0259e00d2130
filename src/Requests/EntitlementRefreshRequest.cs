/*
 * Asks the server to refresh its launch item list. It names no entitlement, and Execute always
 * returns true.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.Requests {
  public class EntitlementRefreshRequest : IEntitlementAction {
    public bool Forcibly { get; private set; }
    public string Entitlement => null;

    public EntitlementRefreshRequest ( bool forcibly ) {
      Forcibly = forcibly;
    }

    public bool Execute ( IServer server ) {
      server.RefreshLaunchItemList();
      return true;
    }
  }
}
