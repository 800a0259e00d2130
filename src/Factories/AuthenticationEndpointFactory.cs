/*
 * Resolves an authentication endpoint from the container and supplies the given server as its
 * IServer constructor argument, so each endpoint is bound to the server it was created for.
 */
using Prism.Ioc;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Models.Contracts;

namespace EvteTo.Horizon.Client.Models.Factories {
  public class AuthenticationEndpointFactory : IAuthenticationEndpointFactory {
    private readonly IContainerExtension container;
    public IAuthenticationEndpoint Create ( IServer server ) =>
      container.Resolve<IAuthenticationEndpoint>( ( typeof( IServer ), server ) );


    public AuthenticationEndpointFactory ( IContainerExtension container ) => this.container = container;
  }
}
