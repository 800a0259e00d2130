/*
 * Checks how a signed-in server comes to an end. It compares a plain disconnect with a sign-out,
 * turns engine tunnel and broker errors into general error events with exit codes, and has a
 * not-in-compliance error log out with its own notice. Each test captures events before acting,
 * raises engine events by hand and asserts only after Pump has delivered what was queued.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Tests
{
    public class DisconnectTest
    {
        /// <summary>
        /// A disconnect keeps the refresh token, a sign-out drops it; each ends in the logged-out
        /// event for the server.
        /// </summary>
        [Fact]
        public void DisconnectKeepsTheRefreshTokenSignOutDropsIt()
        {
            var client = new TestClient();
            // Captured before the first sign-in, so the list covers both disconnects and
            // everything before them.
            var loggedOut = client.Capture<ServerLoggedOutEvent, IServer>();
            var server = client.SignIn();
            server.Disconnect();
            client.Pump();
            Assert.NotNull(server.ServerPreference.LastRefreshToken);

            // The returned server is not kept; the test goes on with the first object, which the
            // expected list shows logged out a second time.
            client.SignIn();
            server.Disconnect(signOut: true);
            client.Pump();
            Assert.Null(server.ServerPreference.LastRefreshToken);
            // One null payload comes ahead of the two that carry the server, one for each
            // disconnect.
            Assert.Equal([null, server, server], loggedOut);
        }

        /// <summary>Tunnel and broker errors carry their exit codes.</summary>
        [Fact]
        public void TunnelAndBrokerErrorsCarryExitCodes()
        {
            var client = new TestClient();
            var errors = client.Capture<ServerGeneralErrorEvent, ServerGeneralErrorEventArgs>();
            var server = client.SignIn();
            server.RequestLaunch(server.LookupEntitlement("Engineering Desktop"), null);
            client.Pump();
            var engine = TestClient.Engine(server);

            engine.TunnelNetworkInterrupted.Raise("interrupted");
            engine.TunnelSocketError.Raise("socket");
            engine.TunnelDisconnected.Raise("gone");
            engine.BrokerErrorNotEntitled.Raise("not entitled");
            engine.BrokerErrorConfiguration.Raise("configuration");
            // All five errors are raised before a single Pump, so the expected list also fixes
            // their delivery order.
            client.Pump();

            Assert.Empty(server.Sessions);
            // The configuration error is the only one without an exit code; the interrupted and
            // disconnected tunnels share TunnelAccidentalDisconnect.
            Assert.Equal(
                [("interrupted", ExitCode.TunnelAccidentalDisconnect), ("socket", ExitCode.TunnelFailedToConnect),
                 ("gone", ExitCode.TunnelAccidentalDisconnect), ("not entitled", ExitCode.NotEntitled), ("configuration", null)],
                errors.Select(e => (e.Message, e.ExitCode)));
        }

        /// <summary>Not in compliance: logged out, then the notice instead of the logged-out event.</summary>
        [Fact]
        public void NotInComplianceNoticeFollowsLogout()
        {
            var client = new TestClient();
            var loggedOut = client.Capture<ServerLoggedOutEvent, IServer>();
            var notices = client.Capture<NotInComplianceErrorEvent, NotInComplianceErrorEventArgs>();
            var server = client.SignIn();

            TestClient.Engine(server).ServerErrorNotInCompliance.Raise("out of date");
            client.Pump();

            Assert.False(server.IsLoggedIn);
            Assert.True(notices.Single() is { ErrorMessage: "out of date" } n && n.Server == server);
            // Only the null entry is present, because this logout publishes the notice and no
            // logged-out event for the server.
            Assert.Equal([null], loggedOut);
        }
    }
}
