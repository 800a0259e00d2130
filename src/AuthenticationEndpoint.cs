using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models
{
    /// <summary>
    /// Authentication endpoint bound to its server; the factory resolves one per server.
    /// </summary>
    public class AuthenticationEndpoint : IAuthenticationEndpoint
    {
        public AuthenticationEndpoint(IServer server)
        {
            Server = server;
        }

        public IServer Server { get; }
    }
}
