/*
 * Tests of how the server service starts connections. Each test builds a fresh TestClient and
 * records aggregator events, either as capture lists or as ordered strings from handlers on the
 * publisher thread. It then drives a server through a request, a connect or a user answer, and
 * calls Pump before it checks what was recorded. The checks cover three things: a connect request
 * queued before Startup, how a switch to another server or user is ordered against the logout of
 * the current one, and the two ways a connection can be held up, a certificate error and an
 * unreachable host.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.SDK;
using Prism.Events;

namespace EvteTo.Horizon.Client.Tests
{
    public class ConnectTest
    {
        /// <summary>A request made before Startup is only queued; Startup replays it and, none being current, it connects.</summary>
        [Fact]
        public void RequestBeforeStartupConnectsAtStartup()
        {
            var client = new TestClient();
            var connected = client.Capture<ServerConnectedEvent, IServer>();
            var loggedOut = client.Capture<ServerLoggedOutEvent, IServer>();
            var server = client.ServerService.Resolve(new Uri(TestClient.Broker));

            // A false return means the request was only held; the empty connected list after
            // pumping confirms nothing started.
            Assert.False(new ServerConnectRequest(server, client.ServerService).Invoke());
            client.Pump();
            Assert.Empty(connected);

            // Startup replays the held request, and no server is current yet.
            client.ServerService.Startup();
            client.Pump();
            Assert.Same(server, Assert.Single(connected));
            Assert.Same(server, client.ServerService.Current);
            // Nothing was connected before, so the replay logs nobody out.
            Assert.Empty(loggedOut);
        }

        /// <summary>
        /// Another server or another user is connected only after the current one has logged out;
        /// the same user stays connected.
        /// </summary>
        [Theory]
        [InlineData("https://other.example", null, "out broker.example,connecting other.example")]
        [InlineData(TestClient.Broker, "bob", "out broker.example,connecting broker.example")]
        [InlineData(TestClient.Broker, "alice", "")]
        public void AnotherServerOrUserIsConnectedAfterTheLogout(string url, string user, string expected)
        {
            var client = new TestClient();
            client.SignIn();
            // The front end is not stored; only its construction on the aggregator matters here.
            new ConsoleFrontEnd(client.Aggregator, null, new StringWriter(), () => { });
            var order = new List<string>();
            // PublisherThread records each entry as the event is published, so the list keeps the
            // real order.
            client.Aggregator.GetEvent<ServerLoggingOutEvent>().Subscribe(s => order.Add("out " + s.Uri.Host), ThreadOption.PublisherThread);
            client.Aggregator.GetEvent<ServerConnectingEvent>().Subscribe(s => order.Add("connecting " + s.Uri.Host), ThreadOption.PublisherThread);

            var server = client.ServerService.Resolve(new Uri(url));
            Assert.True(new ServerConnectRequest(server, client.ServerService)
                { ParametricPreference = user == null ? null : new LaunchParameters { UserName = user } }.Invoke());
            client.Pump();

            // Only the first two entries are compared. For other.example the current broker logs
            // out first and the new server connects after it; for alice, who is already signed in,
            // nothing is recorded, so the joined text is empty.
            Assert.Equal(expected, string.Join(",", order.Take(2)));
            // The engine stays logged in only in the same-user case.
            Assert.Equal(expected == "", TestClient.Engine(server).IsLoggedIn);
        }

        /// <summary>
        /// A certificate error waits for ProceedToConnection (declined: disconnected); an unknown host is
        /// reported as a failed connection, and the same server connects once its host is up.
        /// </summary>
        [Fact]
        public void CertificateErrorWaitsForTheUserAndFailuresAreReported()
        {
            var client = new TestClient();
            // A self-signed broker raises a certificate error instead of showing the first
            // authentication screen.
            client.BrokerData.Certificate = HorizonCertificateState.SelfSigned;
            var errors = client.Capture<ServerCertificateErrorEvent, ServerCertificateErrorEventArgs>();
            var screens = client.Capture<ServerAuthenticateEvent, IAuthenticationScreen>();
            var server = client.Connect();
            var error = Assert.Single(errors);
            Assert.Equal(PeerCertificateErrorCode.SelfSigned, error.PeerCertificateErrorCode);
            Assert.Empty(screens);

            // Proceeding with the connection carried by the error resumes the connection. The
            // disclaimer screen then appears and the preference marks the certificate valid.
            server.ProceedToConnection(error.SecondaryConnection);
            client.Pump();
            Assert.Equal("Disclaimer", Assert.Single(screens).Name);
            Assert.True(server.ServerPreference.IsValidCertificate);

            var loggedOut = client.Capture<ServerLoggedOutEvent, IServer>();
            var failed = client.Capture<ServerConnetionFailedEvent, ConnectionFailedEventArgs>();
            server.Disconnect();
            client.Pump();
            server.Connect();
            client.Pump();
            // The reconnect raised a second certificate error, and it is declined with null. This
            // gives the second logout, after the one from Disconnect.
            errors[1].Server.ProceedToConnection(null);
            client.Pump();
            Assert.Equal([server, server], loggedOut);

            // A host with no broker data is reported through the failure event, which names the
            // host.
            var unknown = client.Connect("https://unknown.example");
            Assert.Same(unknown, Assert.Single(failed).Server);
            Assert.Contains("unknown.example", failed[0].Error);

            client.BrokerData.Certificate = HorizonCertificateState.Valid;
            StandIn.Data.Brokers["unknown.example"] = client.BrokerData;
            // Once the host has broker data, connecting to the same URL gives back the same server
            // object.
            Assert.Same(unknown, client.Connect("https://unknown.example"));
            // The last screen captured belongs to this server; continuing past it leads to the
            // password step.
            screens.Last().Server.ContinueAuthentication();
            client.Pump();
            unknown.SubmitWindowsPassword("alice", TestClient.Secure("Secret1!"), "CORP");
            client.Pump();
            Assert.True(unknown.IsLoggedIn);
        }
    }
}
