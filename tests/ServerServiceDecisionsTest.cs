using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Models.Requests;

namespace EvteTo.Horizon.Client.Tests
{
    public class ServerServiceDecisionsTest
    {
        private int quits;
        private int hides;

        private TestClient NewClient(IParametricPreference parameters = null)
        {
            var client = new TestClient(parameters);
            client.Aggregator.GetEvent<ClientQuitEvent>().Subscribe(() => quits++, ThreadOption.PublisherThread);
            client.Aggregator.GetEvent<ClientHideEvent>().Subscribe(() => hides++, ThreadOption.PublisherThread);
            return client;
        }

        private static IServer SignInWithDesktop(TestClient client)
        {
            var server = client.SignIn();
            server.RequestLaunch(server.LookupEntitlement("Engineering Desktop"), null);
            client.Pump();
            return server;
        }

        /// <summary>
        /// Shutdown: with no connection the client quits at once; sessions keep a normal shutdown
        /// in background; a forced one logs out and quits.
        /// </summary>
        [Fact]
        public void ShutdownQuitsAtOnceKeepsSessionsOrForcesLogout()
        {
            var client = NewClient();
            Assert.True(client.ServerService.Shutdown(false));
            Assert.Equal(1, quits);

            var server = SignInWithDesktop(client);
            Assert.False(client.ServerService.Shutdown(false));
            client.Pump();
            Assert.True(server.IsLoggedIn && quits == 1);

            Assert.True(client.ServerService.Shutdown(true));
            client.Pump();
            Assert.False(server.IsLoggedIn);
            Assert.Equal(2, quits);
        }

        /// <summary>
        /// A connect queued for another user: a normal shutdown's logout replays it, a forced one
        /// drops it and quits.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OnlyForcedShutdownDropsQueuedActions(bool forcibly)
        {
            var client = NewClient();
            var server = client.SignIn();
            var connecting = client.Capture<ServerConnectingEvent, IServer>();
            new ServerConnectRequest(server, client.ServerService) { ParametricPreference = new LaunchParameters { UserName = "bob" } }.Invoke();
            client.Pump();

            client.ServerService.Shutdown(forcibly);
            client.Pump();

            Assert.Equal(forcibly ? 0 : 1, connecting.Count);
            Assert.Equal(forcibly ? 1 : 0, quits);
        }

        /// <summary>
        /// Cancelled matters only in background: with sessions the client hides again, without
        /// them it logs out and quits.
        /// </summary>
        [Fact]
        public void CancelledHidesOrQuitsOnlyInBackground()
        {
            var client = NewClient();
            var server = SignInWithDesktop(client);
            client.ServerService.Cancelled();
            Assert.Equal(0, hides);

            client.ServerService.IsBackground = true;
            client.ServerService.Cancelled();
            client.Pump();
            Assert.Equal(1, hides);
            Assert.True(server.IsLoggedIn);

            server.Sessions.Single().Disconnect();
            client.Pump();
            client.ServerService.Cancelled();
            client.Pump();
            Assert.False(server.IsLoggedIn);
            Assert.Equal(1, quits);
        }

        /// <summary>
        /// After logout a server pinned by launch parameters quits the client; one pinned by policy
        /// with an all-sessions-disconnected behaviour shows the logged-out state instead.
        /// </summary>
        [Theory]
        [InlineData(true, null, 1)]
        [InlineData(false, AllSessionsDisconnectedBehavior.TIMEOUT, 0)]
        public void LoggedOutQuitsForAPinnedServer(bool byParameters, AllSessionsDisconnectedBehavior? behavior, int quitCount)
        {
            var client = NewClient();
            client.Policies.ServerURL = byParameters ? null : TestClient.Broker;
            client.Policies.AllSessionsDisconnectedBehavior = behavior;
            var loggedOut = client.Capture<ServerLoggedOutEvent, IServer>();
            var server = client.SignIn(parameters: byParameters ? new LaunchParameters() : null);

            server.Disconnect();
            client.Pump();

            Assert.Equal(quitCount, quits);
            Assert.Equal(1 - quitCount, loggedOut.Count(s => s == server));
        }

        /// <summary>
        /// When the last session ends: no policy keeps the connection; LOGOUT logs out; TIMEOUT
        /// keeps it; DISCONNECT goes to background and logs out (then quits) a little later.
        /// </summary>
        [Theory]
        [InlineData(null, true, 0)]
        [InlineData(AllSessionsDisconnectedBehavior.LOGOUT, false, 0)]
        [InlineData(AllSessionsDisconnectedBehavior.TIMEOUT, true, 0)]
        [InlineData(AllSessionsDisconnectedBehavior.DISCONNECT, false, 1)]
        public void AllSessionsEndedFollowsThePolicy(AllSessionsDisconnectedBehavior? behavior, bool staysLoggedIn, int quitCount)
        {
            var client = NewClient();
            client.Policies.AllSessionsDisconnectedBehavior = behavior;
            var server = SignInWithDesktop(client);

            server.Sessions.Single().Disconnect();
            client.Pump();
            if (!staysLoggedIn)
            {
                SpinWait.SpinUntil(() => { client.Pump(); return !server.IsLoggedIn; }, 5000);
            }

            Assert.Equal(staysLoggedIn, server.IsLoggedIn);
            Assert.Equal(quitCount, quits);
        }
    }
}
