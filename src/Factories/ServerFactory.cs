/*
 * Creates server models from a URI or a name, resolving every collaborator that the Server
 * constructor needs from the container on each call.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Ioc;
using System;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Models.Contracts;

namespace EvteTo.Horizon.Client.Models.Factories {
  public class ServerFactory : IServerFactory {
    private readonly ILogger logger;
    private IContainerExtension unityContainer;

    public ServerFactory ( ILogger logger, IContainerExtension unityContainer) {
      this.logger = logger;
      this.unityContainer = unityContainer;

      // These three factories are registered as singletons, so every server this factory creates
      // shares them. They must be registered before the first Create resolves them.
      unityContainer.RegisterSingleton<IEntitlementActionSchedulerFactory, EntitlementActionSchedulerFactory>();
      unityContainer.RegisterSingleton<IHorizonServerFactory, HorizonServerFactory>();
      unityContainer.RegisterSingleton<IApplicationResumptionMonitorFactory, ApplicationResumptionMonitorFactory>();
    }

    /// <summary>
    /// A null URI returns null instead of building a server.
    /// </summary>
    public IServer Create ( Uri uri ) => uri == null ?
		null : new Server( uri, logger, unityContainer.Resolve<IGroupPolicies>(), unityContainer.Resolve<IPreference>(), unityContainer.Resolve<IServerService>(), unityContainer.Resolve<IMonitorService>(), unityContainer.Resolve<IAuthenticationScreenFactory>(), unityContainer.Resolve<ISessionFactory>(), unityContainer.Resolve<IEntitlementFactory>(), unityContainer.Resolve<IEventAggregator>(), unityContainer.Resolve<IInstallationFileInfoFactory>(), unityContainer.Resolve<IEntitlementActionSchedulerFactory>(), unityContainer.Resolve<IHorizonServerFactory>(), unityContainer.Resolve<IApplicationResumptionMonitorFactory>() );

    /// <summary>
    /// The name is converted to a URI by the BuildUri extension. If that conversion yields null,
    /// the overload above returns null.
    /// </summary>
    public IServer Create ( string name ) => this.Create( name.BuildUri() );
  }
}
