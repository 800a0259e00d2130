using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Serves both smart card steps; the factory passes the name that tells them apart.
    /// </summary>
    internal class SmartCardScreen : AuthenticationScreen
    {
        private readonly string name;

        public SmartCardScreen(IServer server, IHorizonAuthentication authentication, string name)
            : base(server, authentication)
        {
            this.name = name;
        }

        public override string Name => name;
    }
}
