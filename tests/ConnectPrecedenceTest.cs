using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Preferences;

namespace EvteTo.Horizon.Client.Tests
{
    public class ConnectPrecedenceTest
    {
        /// <summary>Anonymous login: the policy, else the launch parameter, else the user preference.</summary>
        [Theory]
        [InlineData(false, true, true, false)]
        [InlineData(null, false, true, false)]
        [InlineData(null, null, true, true)]
        public void AnonymousLoginTakesPolicyThenParameterThenPreference(bool? policy, bool? parameter, bool preference, bool expected)
        {
            var client = new TestClient();
            client.BrokerData.UnauthenticatedAccess = true;
            client.Policies.UnauthenticatedAccessEnabled = policy;
            client.Preference.AnonymousLoginEnabled = preference;
            var screens = client.Capture<ServerAuthenticateEvent, IAuthenticationScreen>();

            var server = client.Connect(parameters: new LaunchParameters { UnauthenticatedAccess = parameter });

            Assert.Equal(expected, TestClient.Engine(server).AnonymousLoginEnabled);
            Assert.Equal(expected ? "Anonymous" : "Disclaimer", screens.Single().Name);
        }

        /// <summary>
        /// Login as current user: a server launch needs both the server's last choice and the preference;
        /// otherwise the parameter, else the preference. The machine principal goes along only when it is on.
        /// </summary>
        [Theory]
        [InlineData(ParametricType.SERVER_LAUNCH, true, false, true, false)]
        [InlineData(ParametricType.SERVER_LAUNCH, null, true, true, true)]
        [InlineData(ParametricType.None, false, true, true, false)]
        [InlineData(ParametricType.None, null, false, true, true)]
        public void LoginAsCurrentUserFollowsTheLaunchKind(ParametricType type, bool? parameter, bool lastChoice, bool preference, bool expected)
        {
            var client = new TestClient();
            client.Policies.ClientMachinePrincipal = "host$";
            client.Preference.LoginAsCurrentUser = preference;
            client.Preference.SaveServer(new ServerPreference(new Uri(TestClient.Broker)) { LastLoginAsCurrentUser = lastChoice });

            var server = client.Connect(parameters: new LaunchParameters { ParametricType = type, LoginAsCurrentUser = parameter });

            var engine = TestClient.Engine(server);
            Assert.Equal((expected, expected ? "host$" : null), (engine.LoginAsCurrentUserEnabled, engine.ClientMachinePrincipal));
        }

        /// <summary>
        /// Unset policies and parameters give the defaults (no NTLM, recursive unlock, smart card SSO, no TrueSSO,
        /// Titan on, attended); set ones reach the engine server.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PoliciesAndParametersReachTheEngineServer(bool set)
        {
            var client = new TestClient();
            if (set)
            {
                client.Policies.AllowFallBackToNTLM = true;
                client.Policies.ServersAlwaysUseNTLM = ["BROKER.example"];
                client.Policies.RecursiveUnlockEnabled = false;
                client.Policies.ListSmartCardCertsOnly = true;
                client.Policies.EnableSmartCardSSO = false;
                client.Policies.UsbRedirInstalled = true;
            }

            var server = client.Connect(parameters: !set ? null
                : new LaunchParameters { IDPUrl = "https://idp.example", TitanVersion = "2", Unattended = true });

            var e = TestClient.Engine(server);
            Assert.Equal((set, set, !set, set, !set, set, set, !set, set), (e.AllowFallBackToNTLM, e.AlwaysUseNTLM,
                e.RecursiveUnlockEnabled, e.ListSmartCardCertsOnly, e.EnableSmartCardSSO, e.UsbRedirectionEnabled,
                e.TrueSSOUnlockEnabled, e.TitanEnabled, server.ServerConnection.Unattended));
        }
    }
}
