using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Never shown: Server submits a token as soon as it sees this Name.
    /// </summary>
    internal class OAuthRefreshTokenScreen : AuthenticationScreen
    {
        public OAuthRefreshTokenScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }

        public override string Name => "OAuthRefreshToken";
    }
}
