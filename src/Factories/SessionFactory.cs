/*
 * Builds a session model for an SDK session, pairing it with its server and group policies. On
 * every call it resolves the session service, remote window factory and hot key service from the
 * IUnityContainer passed in.
 */
using Unity;
using Unity.Resolution;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;

namespace EvteTo.Horizon.Client.Models.Factories {
  public class SessionFactory : ISessionFactory {
    private IUnityContainer unityContainer;

    public SessionFactory(IUnityContainer unityContainer) {
      this.unityContainer = unityContainer;
    }

    public ISession CreateSession ( IServer server, IHorizonSession session, IGroupPolicies groupPolicies) {
      return new Session( session, server, groupPolicies, unityContainer.Resolve<ISessionService>(), unityContainer.Resolve<IRemoteWindowFactory>(), unityContainer.Resolve<IHotKeyService>() );
    }
  }
}
