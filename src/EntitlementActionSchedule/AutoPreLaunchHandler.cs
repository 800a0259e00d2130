/*
 * Pre-launches application sessions one per Handle call. Prepare fills a queue with the
 * entitlements that are application sessions able to pre-launch, and each Handle takes the first
 * one off the queue and asks the server to pre-launch it. When nothing is queued, Handle marks the
 * handler done and drops the queue. Cancel empties whatever is still queued.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule {
  public class AutoPreLaunchHandler : EnforcedLaunchHandler {

    private IList<IEntitlement> pendingItems;

    public AutoPreLaunchHandler ( ILogger logger, IServer server, IServerService serverService )
      : base( logger, server, serverService ) {
    }

    protected override void Prepare () {
      // Returning here leaves pendingItems null, so the next Handle finds nothing to do and marks
      // the handler done.
      if ( !server.IsPreLaunchAllowed ) {
        logger.LogInformation( "AutoPreLaunchHandler: Will not pre-launch for unqualified launch modes." );
        return;
      }
      // The queue is built only when none exists, so calling Prepare again during a run keeps the
      // remaining items instead of collecting them again.
      if ( pendingItems == null ) {
        pendingItems = server.GetEntitlements().Where( item => item.IsApplicationSession && item.CanPreLaunch ).ToList();
        logger.LogInformation( $"AutoPreLaunchHandler: Will pre-launch {pendingItems.Count} application sessions." );
      }
    }

    protected override bool Handle () {
      if ( pendingItems?.Count > 0 ) {
        var item = pendingItems[0];
        pendingItems.RemoveAt( 0 );
        logger.LogInformation( "AutoPreLaunchHandler: Will pre-launch session '" + item.Id + "'." );
        server.RequestPreLaunch( item );
        return true;
      } else {
        IsDone = true;
        pendingItems = null;
        return false;
      }
    }

    public override void Cancel ( bool isReAuthentication = false ) {
      base.Cancel( false );
      pendingItems?.Clear();
    }
  }
}
