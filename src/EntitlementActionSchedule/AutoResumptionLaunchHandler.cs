/*
 * Resumes application sessions one launch per Handle call. A caller sets IsReadyToStart, and
 * Prepare then collects the entitlements that are application sessions with remotable assets. The
 * next Handle clears the ready flag and sets Started. While Started is set, each Handle takes the
 * first queued item and requests a plain launch with no parametric preference. Once the queue is
 * empty, Started is reset and the queue is dropped.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule {
  public class AutoResumptionLaunchHandler : EnforcedLaunchHandler {

    public bool Started { get; set; }
    public bool IsReadyToStart { get; set; }
    private IList<IEntitlement> pendingItems;
    public bool HasPendingItem { get => pendingItems?.Count > 0; }

    public AutoResumptionLaunchHandler ( ILogger logger, IServer server, IServerService serverService )
      : base( logger, server, serverService ) {
    }

    protected override void Prepare () {
      if ( IsReadyToStart ) {
        logger.LogDebug( "Collect pending app sessions" );
        pendingItems = server.GetEntitlements().Where( item => item.IsApplicationSession && item.HasRemotableAssests ).ToList();
      }
    }

    protected override bool Handle () {
      if ( IsReadyToStart ) {
        logger.For().Debug( "Start to resume application session." );
        IsReadyToStart = false;
        Started = true;
      }
      // Handle returns true only when it has launched an item, and false otherwise. This includes
      // the call that finishes the run.
      if ( Started ) {
        if ( pendingItems?.Count > 0 ) {
          var item = pendingItems[0];
          pendingItems.RemoveAt( 0 );
          server.RequestLaunch( item, null );
          logger.For().Debug( "Resume application session " + item.Id );
          return true;
        }
        logger.For().Debug( "Application resumption is done." );
        Started = false;
        pendingItems = null;
      }
      return false;
    }

    public override void Cancel ( bool isReAuthentication = false ) {
      base.Cancel( false );
      pendingItems?.Clear();
    }
  }
}
