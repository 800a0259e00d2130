/*
 * Turns a server model into an SDK server object. It copies the server's URI and adds a "mid"
 * query parameter when the parametric preference carries one. It then creates the SDK server from
 * that address through the current HorizonClient and stamps it with the server's stored GUID.
 */
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using System;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Factories {
  public class HorizonServerFactory : IHorizonServerFactory {
    private readonly ILogger logger;
    private IContainerExtension unityContainer;

    public HorizonServerFactory ( ILogger logger, IContainerExtension unityContainer) {
      this.logger = logger;
      this.unityContainer = unityContainer;
    }

    public IHorizonServer Create ( IServer server ) {
      // A null server returns null before the URI builder is reached.
      if ( server == null )
        return default;
      var builder = new UriBuilder( server.Uri );
      if ( !string.IsNullOrEmpty( server.ParametricPreference?.Mid ) )
        builder.Query = QueryHelpers.AddQueryString( builder.Query, "mid", server.ParametricPreference.Mid );
      var horizonServer = HorizonClient.Current().CreateHorizonServer( builder.ToString() );
      horizonServer.Guid = server.ServerPreference.Guid;
      return horizonServer;
    }
  }
}
