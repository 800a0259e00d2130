using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Contracts
{
    public interface IAuthenticationScreenFactory
    {
        /// <summary>
        /// Null when the step needs no screen (SAML, RSA, unknown types).
        /// </summary>
        IAuthenticationScreen CreateScreen(IServer server, IHorizonAuthentication auth);
    }
}
