using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Requests {
  /// <summary>
  /// Handles both unlock deep link forms described below through the same server call.
  /// </summary>
  public class EntitlementUnlockRequest : IEntitlementAction {
    /*
     * Apart of the parameteric types ( detailed in ParametricPreference ), there are two others.
     * 1. UnlockDesktop2 always has ParametricType field to be ParametricType.UnlockDesktop, but
     *   1a. UnlockDesktop2 also comes with SessionGUID and Ticket fields set.
     * Lookup Session by SessionGuid and Ticket and switch it.
     * 2. UnlockDesktop always has ParametricType field to be ParametricType.Normal, this is the legacy
     * UnlockDesktop deep link, but
     *   2a. UnlockDesktop comes with case sensitive query arg name "SessionGUID = ..." and query arg name 
     *   "Ticket = ... & SAMLartifact = " 
     * Lookup session by Entitlement and switch it
     */
    public string Entitlement { get; set; }
    public IParametricPreference ParametricPreference { get; set; }

    public bool Execute ( IServer server ) {
      // The unlock is attempted even when no session matches the entitlement. The GUID, ticket and
      // SAML values are read before they are cleared on the next line.
      server.UnlockDesktop( this.ParametricPreference?.SessionGUID, this.ParametricPreference?.Ticket, this.ParametricPreference?.SAMLart );
      this.ParametricPreference?.ClearSensitiveInfo();   // security issue: clear sensitive info
      // currently we will only switch to an existing session, if exists.
      server.LookupSession(this.Entitlement)?.SwitchTo();
      return true;
    }
  }
}
