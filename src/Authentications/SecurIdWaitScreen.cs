/*
 * An authentication screen adding only the name SecurIdWait. The console front end answers it by
 * cancelling the login.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    internal class SecurIdWaitScreen : AuthenticationScreen
    {
        public SecurIdWaitScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }

        public override string Name => "SecurIdWait";
    }
}
