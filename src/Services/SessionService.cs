/*
 * Relays session lifecycle changes. Each method logs the change with the session's id and
 * publishes the matching event through the event aggregator. Connecting and loading log at debug
 * level, while connected and disconnected log at info. Only the disconnection event sends a
 * wrapper, which carries the error text; the others publish the session itself.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Models.Services {
  public class SessionService : ISessionService {
    private readonly IEventAggregator eventAggregator;
    private readonly ILogger logger;
    public SessionService( IEventAggregator eventAggregator, ILogger logger )
      => ( this.eventAggregator, this.logger ) = ( eventAggregator, logger );

    /// <summary>
    /// Every method reads session.Id before publishing, so a null session throws and no event is
    /// sent.
    /// </summary>
    public void SessionConnecting( ISession session ) {
      logger.For().Debug( "Session {session} is connecting.", session.Id );
      eventAggregator.GetEvent<SessionConnectingEvent>().Publish( session );
    }

    public void SessionLoading ( ISession session ) {
      logger.For().Debug( "Session {session} is loading.", session.Id );
      eventAggregator.GetEvent<SessionLoadingEvent>().Publish( session );
    }

    public void SessionConnected( ISession session ) {
      logger.For().Info( "Session {session} connected.", session.Id );
      eventAggregator.GetEvent<SessionConnectedEvent>().Publish( session );
    }

    public void SessionDisconnected( ISession session, string error ) {
      logger.For().Info( "Session {session} disconnected: {error}", session.Id, error );
      eventAggregator.GetEvent<SessionDisconnectedEvent>().Publish( new SessionDisconnectedEventArgs() {
        Session = session,
        Error = error
      } );
    }

    /// <summary>
    /// Switch and minimize only publish requests, leaving the window work to subscribers, and they
    /// log through ILogger directly rather than the For() helper.
    /// </summary>
    public void SwitchToSession( ISession session ) {
      logger.LogDebug( "Switch to session {session}.", session.Id );
      eventAggregator.GetEvent<SessionSwitchedToEvent>().Publish( session );
    }

    public void MinimizeSession( ISession session ) {
      logger.LogDebug( "Minimize session {session}.", session.Id );
      eventAggregator.GetEvent<SessionMinimizeRequestedEvent>().Publish( session );
    }
  }
}
