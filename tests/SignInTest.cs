/*
 * Tests the broker sign-in steps. The first test answers a chain of steps, each shown as a named
 * authentication screen and answered by its matching Submit or Continue call. One SecurID passcode
 * is deliberately wrong, so that step fails once and its screen comes again. The other tests cover
 * a saved refresh token with and without private mode, SAML and RSA steps that show no screen, and
 * cancelling a first login.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Preferences;
using EvteTo.Horizon.Client.SDK;
using static EvteTo.Horizon.Client.Tests.TestClient;

namespace EvteTo.Horizon.Client.Tests
{
    public class SignInTest
    {
        /// <summary>
        /// Each step the broker asks for comes as its own screen, answered by its Submit*; a wrong value fails
        /// and the same step comes again; after the last step the user is logged in.
        /// </summary>
        [Fact]
        public void EachStepHasItsScreenAndAnswer()
        {
            var client = new TestClient();
            client.BrokerData.AuthSteps = [HorizonAuthType.AppDef, HorizonAuthType.SecurId, HorizonAuthType.SecurIdNewPin,
                HorizonAuthType.SecurIdWait, HorizonAuthType.SmartCard, HorizonAuthType.KerberosPass, HorizonAuthType.OAuthCode];
            var alice = client.BrokerData.Accounts[0];
            (alice.Passcode, alice.NextTokencode, alice.SmartCardPin, alice.OAuthCode) = ("123456", "654321", "1234", "code-1");
            var screens = client.Capture<ServerAuthenticateEvent, IAuthenticationScreen>();
            var failed = client.Capture<ServerAuthenticationFailedEvent, ServerAuthenticationFailedEventArgs>();
            var loggedIn = client.Capture<ServerLoggedInEvent, IServer>();

            var server = client.Connect();
            // screens.Count is read again on every pass, and each pump may capture the next
            // screen, so the loop runs until no new screen arrives.
            for (var i = 0; i < screens.Count; i++)
            {
                // The discard only forces the switch to run its call; a screen name without a case
                // throws, which fails the test.
                _ = screens[i].Name switch
                {
                    "PeerCertificate" or "SecurIdWait" => server.ContinueAuthentication(),
                    "SecurIdPasscode" => server.SubmitSecurIdPasscode("alice", Secure(i == 1 ? "000000" : "123456")),
                    "SecurIdNextTokencode" => server.SubmitSecurIdNextTokencode(Secure("654321")),
                    "SecurIdPinChange" => server.SubmitSecurIdPinChange(Secure("2468"), Secure("2468")),
                    "SmartCardAuth" => server.SubmitSmartCardAuth(Secure("1234"), "alice"),
                    "WindowsPasswordChange" => server.SubmitWindowsPasswordChange("alice", Secure("Secret1!"), Secure("N3w!"), Secure("N3w!")),
                    "OAuthCode" => server.SubmitOAuthCode("code-1", "CORP", "https://localhost/", 2),
                };
                client.Pump();
            }

            // Nine screens for seven steps: a peer-certificate screen comes first, and the
            // passcode screen appears twice because of the wrong code.
            Assert.Equal(["PeerCertificate", "SecurIdPasscode", "SecurIdPasscode", "SecurIdNextTokencode", "SecurIdPinChange",
                "SecurIdWait", "SmartCardAuth", "WindowsPasswordChange", "OAuthCode"], screens.Select(s => s.Name));
            Assert.Same(server, Assert.Single(failed).Server);
            // The repeated passcode screen carries the same error as the failure event.
            Assert.Equal(failed[0].Error, screens[2].Error);
            Assert.Same(server, Assert.Single(loggedIn));
        }

        /// <summary>
        /// A refresh-token step is answered without a screen: the saved token signs in at once; in private
        /// mode the saved token is dropped and the next step is asked for.
        /// </summary>
        [Theory]
        [InlineData(false, "")]
        [InlineData(true, "Disclaimer")]
        public void RefreshTokenIsAnsweredWithoutAScreen(bool privateMode, string expected)
        {
            // Signing in once and disconnecting leaves a saved token for the refresh step to use.
            var client = new TestClient();
            var server = client.SignIn();
            server.Disconnect();
            client.Pump();
            // Puts the refresh-token step first, ahead of the broker's other steps, for the next
            // connect.
            client.BrokerData.AuthSteps.Insert(0, HorizonAuthType.OAuthRefreshToken);
            ((ServerPreference)server.ServerPreference).IsPrivateMode = privateMode;
            var screens = client.Capture<ServerAuthenticateEvent, IAuthenticationScreen>();

            server.Connect();
            client.Pump();

            // Without private mode no screen appears and the user is logged in; in private mode
            // the token is dropped and the Disclaimer screen follows.
            Assert.Equal(expected, string.Join(",", screens.Select(s => s.Name)));
            Assert.Equal(!privateMode, server.IsLoggedIn);
        }

        /// <summary>
        /// SAML and RSA 8.0 steps show no screen: a known SAML artifact signs its account in, an unknown one
        /// fails the sign-in.
        /// </summary>
        [Theory]
        [InlineData(HorizonAuthType.Saml, "art-gina-1", true, 0)]
        [InlineData(HorizonAuthType.Saml, "art-unknown", false, 1)]
        [InlineData(HorizonAuthType.RsaMsUserPassCode, null, false, 0)]
        public void StepsWithoutAScreen(HorizonAuthType step, string artifact, bool loggedIn, int failures)
        {
            var client = new TestClient();
            client.BrokerData.AuthSteps = [step];
            // Adds the account that the known artifact belongs to; the other artifact matches no
            // account.
            client.BrokerData.Accounts.Add(new StandInAccount { User = "gina", Domain = "CORP", SamlArtifact = "art-gina-1" });
            var screens = client.Capture<ServerAuthenticateEvent, IAuthenticationScreen>();
            var failed = client.Capture<ServerAuthenticationFailedEvent, ServerAuthenticationFailedEventArgs>();

            // A null artifact sends no SAML artifact at all, which is the RSA case.
            var server = client.Connect(parameters: new LaunchParameters { SAMLart = artifact == null ? null : Secure(artifact) });

            Assert.Empty(screens);
            Assert.Equal(failures, failed.Count);
            // For a known artifact the server is logged in and marked SAML-authenticated, and the
            // engine reports that account's user name.
            Assert.Equal(loggedIn, server.IsLoggedIn && server.IsSamlAuthenticated);
            Assert.Equal(loggedIn ? "gina" : null, Engine(server).SignedInUserName);
        }

        /// <summary>Cancelling a first login disconnects the server.</summary>
        [Fact]
        public void CancelledFirstLoginDisconnects()
        {
            var client = new TestClient();
            var screens = client.Capture<ServerAuthenticateEvent, IAuthenticationScreen>();
            var loggedOut = client.Capture<ServerLoggedOutEvent, IServer>();
            var server = client.Connect();

            // Passes the only screen's own IsReAuthentication flag, which is a first login here.
            server.CancelLogin(screens.Single().IsReAuthentication);
            client.Pump();

            Assert.Same(server, loggedOut.Last());
            // After cancelling, the server logs out and the service no longer holds a current
            // server.
            Assert.Null(client.ServerService.Current);
        }
    }
}
