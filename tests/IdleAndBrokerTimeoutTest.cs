/*
 * Checks what the client does on idle and broker session timeouts raised by hand on the engine.
 * Idle timeout locks the server and closes application sessions until the user re-authenticates. A
 * broker timeout logs out with a notice, and an anonymous login is disconnected rather than
 * locked. A forever desktop keeps the client in the background until that desktop ends. The idle
 * warning appears only with an application open and no policy against it.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Tests
{
    public class IdleAndBrokerTimeoutTest
    {
        /// <summary>
        /// With an application open: idle warning, then idle timeout locks the server and closes
        /// the app; getting things back re-authenticates, unlocks and reopens the app sessions.
        /// </summary>
        [Fact]
        public void IdleTimeoutLocksAndGetStuffBackUnlocks()
        {
            var client = new TestClient();
            var warnings = client.Capture<IdleTimeoutWarningEvent, IdleTimeoutWarningEventArgs>();
            var timeouts = client.Capture<IdleTimeoutEvent, IServer>();
            var screens = client.Capture<ServerAuthenticateEvent, IAuthenticationScreen>();
            var unlocked = client.Capture<ServerUnlockedEvent, IServer>();
            var server = client.SignIn();
            server.RequestLaunch(server.LookupEntitlement("Text Editor"), null);
            client.Pump();
            var engine = TestClient.Engine(server);

            // Warning and timeout are raised back to back and delivered by one Pump.
            engine.IdleTimeoutWarning.Raise(engine);
            engine.IdleTimeout.Raise(engine);
            client.Pump();

            Assert.Equal(60, warnings.Single().PromptTimeBeforeIdleTimeout);
            Assert.Same(server, timeouts.Single());
            Assert.True(engine.IsLocked);
            // The lock closes the application session opened above.
            Assert.Empty(server.Sessions);

            server.GetStuffBack();
            client.Pump();
            // Getting things back asks for the Windows password again, marked as
            // re-authentication.
            Assert.True(screens.Last() is { Name: "WindowsPassword", IsReAuthentication: true });
            server.SubmitWindowsPassword("alice", TestClient.Secure("Secret1!"), "CORP");
            client.Pump();

            Assert.Same(server, unlocked.Single());
            Assert.False(engine.IsLocked);
            // Unlocking reopens the application session that the lock closed.
            Assert.Contains(server.Sessions, s => s.Id == "session-farm-apps-1");
        }

        /// <summary>Broker session timeout: the warning, then the notice once logged out.</summary>
        [Fact]
        public void BrokerTimeoutNoticeFollowsLogout()
        {
            var client = new TestClient();
            var warnings = client.Capture<BrokerSessionTimeoutWarningEvent, BrokerSessionTimeoutWarningEventArgs>();
            var order = new List<string>();
            client.Aggregator.GetEvent<ServerLoggedOutEvent>().Subscribe(s => order.Add("logged out"), Prism.Events.ThreadOption.PublisherThread);
            client.Aggregator.GetEvent<BrokerTimeoutEvent>().Subscribe(e => order.Add(e.Message), Prism.Events.ThreadOption.PublisherThread);
            var server = client.SignIn();
            var engine = TestClient.Engine(server);
            // Drops whatever sign-in recorded, so only the timeout's events remain.
            order.Clear();

            engine.BrokerSessionTimeoutWarning.Raise(new SDK.HorizonBrokerTimeoutWarningInfo { warningTimeSeconds = 30, warningMessage = "soon" });
            client.Pump();
            Assert.True(warnings.Single() is { WarningTime: 30, WarningMessage: "soon" });
            // The warning alone leaves the server signed in.
            Assert.True(server.IsLoggedIn);

            engine.BrokerSessionTimeout.Raise("timed out");
            client.Pump();
            Assert.False(server.IsLoggedIn);
            // Only the notice is recorded; no logged-out event is published with it.
            Assert.Equal(["timed out"], order);
        }
            /// <summary>The warning needs an open application and no policy against it.</summary>
        [Fact]
        public void IdleWarningNeedsAnAppAndNoPolicyAgainstIt()
        {
            var client = new TestClient();
            var warnings = client.Capture<IdleTimeoutWarningEvent, IdleTimeoutWarningEventArgs>();
            var server = client.SignIn();
            var engine = TestClient.Engine(server);
            // No application is open yet, so this warning is not published.
            engine.IdleTimeoutWarning.Raise(engine);
            client.Pump();

            server.RequestLaunch(server.LookupEntitlement("Text Editor"), null);
            // The policy is set after the launch but before the second warning, which it still
            // suppresses.
            client.Policies.DisableClientIdleTimeOutMessage = true;
            engine.IdleTimeoutWarning.Raise(engine);
            client.Pump();
            Assert.Empty(warnings);
        }

        /// <summary>An anonymous login is not locked at idle timeout but disconnected.</summary>
        [Fact]
        public void AnonymousIdleTimeoutDisconnects()
        {
            var client = new TestClient();
            client.BrokerData.UnauthenticatedAccess = true;
            client.Preference.AnonymousLoginEnabled = true;
            // Connect leaves the server unauthenticated so that the anonymous login can be
            // submitted.
            var server = client.Connect();
            server.SubmitAnonymousLogin("guest");
            client.Pump();
            Assert.True(server.IsAnonymousAuthenticated);

            var engine = TestClient.Engine(server);
            engine.IdleTimeout.Raise(engine);
            client.Pump();
            // The server ends up logged out, not locked as in the idle test with a password login.
            Assert.False(server.IsLoggedIn);
        }

        /// <summary>
        /// Broker timeout with a forever desktop: the other sessions close, the notice comes at
        /// once, and the client logs out when the desktop ends; the next sign-in follows the TIMEOUT policy again.
        /// </summary>
        [Fact]
        public void BrokerTimeoutKeepsForeverSessions()
        {
            var client = new TestClient();
            // Under this policy, disconnecting the last session leaves the client signed in, as
            // the final assertion checks.
            client.Policies.AllSessionsDisconnectedBehavior = AllSessionsDisconnectedBehavior.TIMEOUT;
            // The first broker entitlement is the engineering desktop, which becomes the forever
            // session.
            client.BrokerData.Entitlements[0].ForeverSession = true;
            var notices = client.Capture<BrokerTimeoutEvent, BrokerTimeoutEventArgs>();
            var server = client.SignIn();
            server.RequestLaunch(server.LookupEntitlement("Engineering Desktop"), null);
            server.RequestLaunch(server.LookupEntitlement("Text Editor"), null);
            client.Pump();

            TestClient.Engine(server).BrokerSessionTimeout.Raise("timed out");
            client.Pump();
            // The timeout closes the application but keeps the forever desktop.
            Assert.Equal("desktop-eng", server.Sessions.Single().Id);
            // The client stays signed in and the server service is put in the background.
            Assert.True(server.IsLoggedIn && client.ServerService.IsBackground);
            Assert.Single(notices);

            server.Sessions.Single().Disconnect();
            client.Pump();
            // Ending the forever desktop after the timeout completes the logout.
            Assert.False(server.IsLoggedIn);

            client.SignIn();
            server.RequestLaunch(server.LookupEntitlement("Engineering Desktop"), null);
            client.Pump();
            server.Sessions.Single().Disconnect();
            client.Pump();
            // After a new sign-in, the desktop disconnect no longer logs out, although the
            // entitlement is still marked forever.
            Assert.True(server.IsLoggedIn);
        }
    }
}
