/*
 * Creates one entitlement action scheduler per server, resolving it through the container.
 */
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.Models.EntitlementActionSchedule;

namespace EvteTo.Horizon.Client.Models.Factories {
  public class EntitlementActionSchedulerFactory : IEntitlementActionSchedulerFactory {
    private readonly ILogger logger;
    private IContainerExtension unityContainer;

    public EntitlementActionSchedulerFactory ( ILogger logger, IContainerExtension unityContainer) {
      this.logger = logger;
      this.unityContainer = unityContainer;
      // The mapping is registered in the constructor, so it exists before any Create call. The
      // registration is not a singleton, so each Create resolves a new scheduler with the given
      // server injected as its IServer argument.
      unityContainer.Register<IEntitlementActionScheduler, EntitlementActionScheduler>();
    }
    public IEntitlementActionScheduler Create ( IServer server ) {
      return unityContainer.Resolve<IEntitlementActionScheduler>( ( typeof( IServer ), server ) );
    }
  }
}
