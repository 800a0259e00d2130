/*
 * An authentication screen that only supplies the name PeerCertificate. Like other unhandled
 * names, it makes the console front end cancel.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    internal class PeerCertificateScreen : AuthenticationScreen
    {
        public PeerCertificateScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }

        public override string Name => "PeerCertificate";
    }
}
