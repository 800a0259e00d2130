/*
 * An authentication screen adding just the name SecurIdNextTokencode. The console front end has no
 * case for it and cancels the login.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    internal class SecurIdNextTokencodeScreen : AuthenticationScreen
    {
        public SecurIdNextTokencodeScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }

        public override string Name => "SecurIdNextTokencode";
    }
}
