/*
 * Builds an application resumption monitor for a server. Each Create call resolves the preference
 * store and the event aggregator from the container, and passes on this factory's logger and the
 * caller's enabled flag.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Ioc;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Models.Contracts;

namespace EvteTo.Horizon.Client.Models.Factories {
  public class ApplicationResumptionMonitorFactory : IApplicationResumptionMonitorFactory {
    private readonly ILogger logger;
    private IContainerExtension unityContainer;

    public ApplicationResumptionMonitorFactory ( ILogger logger, IContainerExtension unityContainer) {
      this.logger = logger;
      this.unityContainer = unityContainer;
    }
    public IApplicationResumptionMonitor Create ( IServer server, bool isEnabled ) {
      return new ApplicationResumptionMonitor( logger, unityContainer.Resolve<IPreference>(), unityContainer.Resolve<IEventAggregator>(), server, isEnabled );
    }
  }

}
