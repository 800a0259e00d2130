using System.Collections.Generic;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.Requests {
  /// <summary>
  /// Launches an entitlement from a deep link. It resolves the entitlement, then either switches to
  /// an open desktop session, hands off, or requests a new launch.
  /// </summary>
  public class EntitlementLaunchRequest : IEntitlementAction {
    private IServerService serverService;

    public string Entitlement { get; set; }
    public IParametricPreference ParametricPreference { get; set; }
    public bool CanHandleMultiVMs;
    public bool HighPriority { get; set; }

    public string Url => this.ParametricPreference?.Url;
    public IList<string> FilePaths => this.ParametricPreference?.FilePaths;

    public EntitlementLaunchRequest ( IServerService serverService ) {
      this.serverService = serverService;
    }

    public bool Execute ( IServer server ) {
      // The Ota is revoked before any lookup, so it is spent even when the launch later fails.
      server.RevokeOta( this.ParametricPreference?.Ota );
      // first, get the remote entitlement object
      IEntitlement entitlement;
      // The copy is taken before the launch, because the launch may clear the server's SAML
      // artifact; it is restored just before the launch request below.
      var backupSAML = this.ParametricPreference?.SAMLart?.Copy();
      if ( !string.IsNullOrEmpty( this.ParametricPreference?.TitanVersion ) ) {
        // A non-null AppProtocol is mapped to Desktop. With a Titan version present the
        // entitlement is always created on demand rather than looked up.
        var entitlementType = this.ParametricPreference?.AppProtocol != null ?
          EntitlementType.Desktop :
          EntitlementType.Application;
        entitlement = server.RequireEntitlement( this.Entitlement, this.ParametricPreference?.DisplayName, entitlementType );
      } else {
        entitlement = server.LookupEntitlement( this.Entitlement );
        if ( entitlement == null && this.CanHandleMultiVMs ) {
          // this if else branching implies that Titan does not follow the same multi VM naming convention as heimdall.
          entitlement = server.LookupEntitlementwithPattern( this.Entitlement, "(^\\([^()]+\\) )" );
        }
      }
      // Sensitive info is cleared on every failure path below, except when a shadow connect
      // request is re-issued.
      if ( entitlement == null ) {
        // Failed to create shadow session only when shadow connect params aren't available in URI
        // we request entitlement again to invoke CP and get shadow connect params otherwise skip the request
        if ( this.ParametricPreference?.ParametricType == ParametricType.ShadowConnect ) {
          if ( this.ParametricPreference?.IsShadowSession ?? false ) {
            // The shadow session is recorded only once, so a repeated link for the same
            // entitlement removes it instead of requesting again.
            if ( !server.ContainsShadowSession( this.Entitlement ) ) {
              server.RequestEntitlementAction( this );
              // Update server's shadow sessions once already connect to fix shadow session conflict
              server.AddShadowSession( this.Entitlement );
              server.RequestRefreshLaunchItemList( true );
              return true;
            } 
            server.RemoveShadowSession( this.Entitlement );
          }
        }
        // security issue: clear sensitive info
        this.ParametricPreference?.ClearSensitiveInfo();
        return false;
      }
      // check if a handoff should be issued for desktop sessions, if yes return here.
      if ( serverService.Handoff( server, this.ParametricPreference ) ) {
        this.ParametricPreference?.ClearSensitiveInfo();
        return true;
      }
      entitlement.SamlArtifact = this.ParametricPreference?.SAMLart;
      // for desktops, check if have existing session, if so, switch to that session.
      if ( !entitlement.IsApplication ) {
        var session = server.LookupSession( entitlement.Id );
        // An existing desktop session is reused. Only a non-blank URL is forwarded, and no new
        // launch is requested.
        if ( session != null ) {
          if ( !string.IsNullOrWhiteSpace( this.Url ) ) {
            session.AddRedirectUrl( this.Url );
          }
          session.SwitchTo();
          return true;
        } else {
          // Unlike the existing-session branch above, this check only skips null, so an empty or
          // whitespace URL is still added.
          if ( this.Url != null )
            entitlement.AddRedirectUrl( this.Url );
        }
      } else {
        // for applications, check if there's a file URL or application URL
        if ( this.FilePaths != null ) {
          entitlement.SetFilePathList( this.FilePaths );
        }
        if ( this.Url != null ) {
          entitlement.AddRedirectUrl( this.Url );
        }
        if ( !string.IsNullOrWhiteSpace( this.ParametricPreference?.AppCmdLine ) ) {
          entitlement.SetAppCommandLine( this.ParametricPreference?.AppCmdLine );
        }
      }

      // The client is shown before the launch request, so the window is visible while the session
      // starts.
      this.serverService.ShowClient();
      // Restore Server.SamlArtifact because servers Authenticated via SAML will have SamlArtifact cleared
      // after the first entitlement launch.
      server.SamlArtifact = backupSAML;   // backup SAML before the request is done, copy over from parameter.
      server.RequestLaunch( entitlement, this.ParametricPreference );
      return true;
    }
  }
}
