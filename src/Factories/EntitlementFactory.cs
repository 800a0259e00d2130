/*
 * Wraps an SDK entitlement in a new Entitlement model tied to its server, and passes on the
 * factory's logger.
 */
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Factories {
  public class EntitlementFactory : IEntitlementFactory {
    private readonly ILogger logger;

    public IEntitlement Create ( IServer server, IHorizonEntitlement entitlement ) => new Entitlement( server, entitlement, this.logger );

    public EntitlementFactory ( ILogger logger ) {
      this.logger = logger;
    }
  }
}
