using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Tests
{
    public class ApplicationResumptionMonitorTest
    {
        private const string AppSession = "session-farm-apps-1";

        /// <summary>
        /// In Init a plain application session moves the monitor to WaitLaunchItems, so the app
        /// sessions reopen after the refresh; a multi-launch one does not count.
        /// </summary>
        [Theory]
        [InlineData(HorizonAppMultiSessionMode.Disabled, true)]
        [InlineData(HorizonAppMultiSessionMode.Enforced, false)]
        public void PlainAppSessionStartsResumption(HorizonAppMultiSessionMode mode, bool resumed)
        {
            var client = new TestClient();
            client.BrokerData.Entitlements.Single(e => e.Id == "app-editor").MultiSessionMode = mode;
            var server = client.SignIn();

            server.RequestLaunch(server.LookupEntitlement("Text Editor"), null);
            client.Pump();

            Assert.Equal(resumed, server.Sessions.Any(s => s.Id == AppSession));
            Assert.Equal(!resumed, server.ShouldShowResumptionPrompt());
        }

        /// <summary>
        /// An app launched on an idle-locked server holds resumption until that app's session is
        /// connected, even when apps open automatically.
        /// </summary>
        [Fact]
        public void AppLaunchWhileLockedHoldsResumptionUntilItConnects()
        {
            var client = new TestClient();
            client.Preference.AppReconnectBehavior = ApplicationReconnectBehavior.AutoOpenApps;
            var order = new List<string>();
            client.Aggregator.GetEvent<SessionConnectedEvent>().Subscribe(s => order.Add(s.Id), ThreadOption.PublisherThread);
            client.Aggregator.GetEvent<StartAppResumptionEvent>().Subscribe(s => order.Add("start"), ThreadOption.PublisherThread);
            var server = client.SignIn();
            var engine = TestClient.Engine(server);
            engine.IdleTimeout.Raise(engine);
            client.Pump();
            order.Clear();

            server.RequestLaunch(server.LookupEntitlement("Text Editor"), null);
            client.Pump();
            server.SubmitWindowsPassword("alice", TestClient.Secure("Secret1!"), "CORP");
            client.Pump();

            Assert.Equal(["app-editor", "start", AppSession], order.Distinct());
        }

        /// <summary>
        /// The monitor made at idle timeout is disabled until unlock and ignores an open request;
        /// a reset request cancels resumption, so a later open request does nothing either.
        /// </summary>
        [Fact]
        public void DisabledOrCancelledMonitorIgnoresOpenRequests()
        {
            var client = new TestClient();
            var refreshes = client.Capture<EntitlementRefreshEvent, IServer>();
            var server = client.SignIn();
            var engine = TestClient.Engine(server);
            engine.IdleTimeout.Raise(engine);
            client.Pump();

            client.Aggregator.GetEvent<OpenApplicationsEvent>().Publish(server);
            client.Pump();
            Assert.Empty(refreshes);

            client = new TestClient();
            server = client.SignIn();
            client.Aggregator.GetEvent<ResetApplicationsEvent>().Publish(server);
            client.Pump();
            Assert.False(server.ShouldShowResumptionPrompt());
            client.Aggregator.GetEvent<OpenApplicationsEvent>().Publish(server);
            client.Pump();
            Assert.Empty(server.Sessions);
        }
    }
}
