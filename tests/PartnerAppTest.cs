/*
 * Drives the engine's partner-app hooks end to end. The test initializes the client service, signs
 * in and raises a launch request on the signed-in engine. After a pump it checks that one engine
 * session carries the requested entitlement, layout and protocol. It then raises the shutdown hook
 * on the current engine and expects a logout and exactly one quit event.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Tests
{
    public class PartnerAppTest
    {
        /// <summary>
        /// A partner app's launch request launches with its layout and protocol; its shutdown
        /// request quits the client after logging out, sessions and all.
        /// </summary>
        [Fact]
        public void PartnerLaunchesThenShutsDown()
        {
            var client = new TestClient();
            client.Container.Resolve<IClientService>().Initialize();
            var quits = 0;
            // PublisherThread runs the handler on the thread that publishes the quit, so the
            // counter is already updated when the assertion reads it.
            client.Aggregator.GetEvent<ClientQuitEvent>().Subscribe(() => quits++, Prism.Events.ThreadOption.PublisherThread);
            var server = client.SignIn();
            var engine = TestClient.Engine(server);

            engine.PartnerAppLaunchRequest.Raise(new HorizonLaunchRequest
            {
                launchItemId = "desktop-eng",
                launchLayout = HorizonDesktopLayout.WINDOW_SMALL,
                launchProtocol = HorizonProtocol.PROTOCOL_RDP,
            });
            // The launch request is only processed once pending work is pumped; before this the
            // engine has no session.
            client.Pump();
            Assert.True(engine.Sessions.Single() is { EntitlementId: "desktop-eng", DesktopLayout: HorizonDesktopLayout.WINDOW_SMALL, Protocol: HorizonProtocol.PROTOCOL_RDP });

            HorizonClient.Current().PartnerAppShutDownClient.Raise(true);
            client.Pump();
            Assert.False(server.IsLoggedIn);
            Assert.Equal(1, quits);
        }
    }
}
