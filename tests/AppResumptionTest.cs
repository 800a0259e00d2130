using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Tests
{
    public class AppResumptionTest
    {
        /// <summary>
        /// Application sessions reopen right after sign-in when the behaviour says auto-open;
        /// when it says ask, the prompt is due and they reopen once the user asks.
        /// </summary>
        [Fact]
        public void AppSessionsReopenAutomaticallyOrWhenAsked()
        {
            var client = new TestClient();
            client.Preference.AppReconnectBehavior = ApplicationReconnectBehavior.AutoOpenApps;
            var server = client.SignIn();
            Assert.Contains(server.Sessions, s => s.Id == "session-farm-apps-1");

            client = new TestClient();
            server = client.SignIn();
            Assert.Empty(server.Sessions);
            Assert.True(server.ShouldShowResumptionPrompt());

            client.Aggregator.GetEvent<OpenApplicationsEvent>().Publish(server);
            client.Pump();
            Assert.Contains(server.Sessions, s => s.Id == "session-farm-apps-1");
            Assert.False(server.ShouldShowResumptionPrompt());
        }
    }
}
