using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Preferences;

namespace EvteTo.Horizon.Client.Tests
{
    public class AfterSignInTest
    {
        /// <summary>After sign-in the user name, domain and refresh token are saved with the server, and it is announced.</summary>
        [Fact]
        public void SignInSavesTheUserWithTheServer()
        {
            var client = new TestClient();
            var loggedIn = client.Capture<ServerLoggedInEvent, IServer>();

            var server = client.SignIn();

            var saved = client.Preference.FindServer(server.Uri);
            Assert.Same(server.ServerPreference, saved);
            Assert.Equal("alice", saved.LastUsername);
            Assert.Equal("CORP", saved.LastDomain);
            Assert.NotNull(saved.LastRefreshToken);
            Assert.Same(server, Assert.Single(loggedIn));
        }

        /// <summary>
        /// DontDisplayLastUserName keeps the user name out; private mode and a WS1 launch keep the refresh token out.
        /// </summary>
        [Theory]
        [InlineData(true, false, null)]
        [InlineData(false, true, null)]
        [InlineData(false, false, "hz-1")]
        public void PolicyAndModesKeepThingsOut(bool dontDisplay, bool privateMode, string horizonId)
        {
            var client = new TestClient();
            client.Policies.DontDisplayLastUserName = dontDisplay;
            var preference = (ServerPreference)client.Preference.LoadServer(new Uri(TestClient.Broker));
            preference.IsPrivateMode = privateMode;
            client.Preference.SaveServer(preference);

            var server = client.SignIn(parameters: horizonId == null ? null : new LaunchParameters { HorizonId = horizonId });

            Assert.True(server.IsLoggedIn);
            Assert.Equal(dontDisplay ? null : "alice", server.ServerPreference.LastUsername);
            Assert.Equal(dontDisplay, server.ServerPreference.LastRefreshToken != null);
        }
    }
}
