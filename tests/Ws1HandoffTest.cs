/*
 * Drives hand-offs to a browser: each test builds a fresh TestClient, sets a portal host or IDP
 * launch parameters, connects or signs in, and then parses the one URL the browser log records.
 * The TestClient constructor empties that log, so earlier tests leave no URLs behind.
 */
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.SDK;
using Microsoft.AspNetCore.WebUtilities;

namespace EvteTo.Horizon.Client.Tests
{
    public class Ws1HandoffTest
    {
        private static string Opened(TestClient client)
        {
            // Polls for up to 10 seconds, since the URL may be written after the connect call
            // returns; Single then fails if anything other than exactly one URL was opened.
            SpinWait.SpinUntil(() => client.OpenedUrls().Length > 0, 10000);
            return client.OpenedUrls().Single();
        }

        /// <summary>
        /// A server with a portal host hands the connect off: the portal's launch URL opens in the
        /// browser, the host is cleared, and the client quits.
        /// </summary>
        [Fact]
        public void ConnectHandsOffToThePortal()
        {
            var client = new TestClient();
            var quits = 0;
            // The handler runs on the publisher thread, so the count is already updated when the
            // quit event has been published.
            client.Aggregator.GetEvent<ClientQuitEvent>().Subscribe(() => quits++, Prism.Events.ThreadOption.PublisherThread);
            var server = client.ServerService.Resolve(new Uri(TestClient.Broker));
            // The portal host is set on the resolved server before connecting, so that the connect
            // sees it and hands off.
            server.ServerPreference.WorkspaceOneHost = "portal.example";

            client.Connect(parameters: new LaunchParameters { Entitlement = "Text Editor", SPID = "sp1" });

            Assert.Equal("https://portal.example/SAAS/API/1.0/GET/apps/launch/sp-init/Text Editor?spURL=broker.example&spID=sp1", Opened(client));
            // After one hand-off, the portal host preference is left empty.
            Assert.Equal("", server.ServerPreference.WorkspaceOneHost);
            Assert.Equal(1, quits);
            Assert.False(server.IsLoggedIn);
        }

        /// <summary>Escaped delimiters in the entitlement name and the file paths stay escaped in the portal URL.</summary>
        [Fact]
        public void HandoffKeepsEscapedDelimiters()
        {
            var client = new TestClient();
            client.ServerService.Resolve(new Uri(TestClient.Broker)).ServerPreference.WorkspaceOneHost = "portal.example";

            client.Connect(parameters: new LaunchParameters { Entitlement = "C# Tools", SPID = "sp1", FilePaths = [@"D:\q1,q2.txt"] });

            var url = new Uri(Opened(client));
            // The '#' stays escaped as %23; unescaped, it would start a fragment and cut the
            // entitlement name off the path.
            Assert.EndsWith("/sp-init/C%23%20Tools", url.AbsolutePath);
            var query = QueryHelpers.ParseQuery(url.Query);
            Assert.Equal(["broker.example", "sp1"], new[] { "spURL", "spID" }.Select(k => (string)query[k]));
            // The filePath values are joined with commas, and each is escaped on its own, so the
            // comma inside "q1,q2.txt" stays %2C; splitting on ',' and unescaping gives back the
            // one original path.
            Assert.Equal([@"D:\q1,q2.txt"], ((string)query["filePath"]).Split(',').Select(Uri.UnescapeDataString));
        }

        /// <summary>
        /// A TrueSSO unlock request opens the IDP's forced login with the unlock as its destination;
        /// the ticket is not logged.
        /// </summary>
        [Fact]
        public void TrueSsoUnlockOpensTheIdp()
        {
            // Collects every log line, so the check at the end can show that the ticket text was
            // never logged.
            var logs = new StartClientTest.Logs();
            var client = new TestClient(loggerFactory: logs);
            var server = client.SignIn(parameters: new LaunchParameters { IDPUrl = "https://idp.example", SPID = "sp1" });
            var engine = TestClient.Engine(server);
            Assert.True(engine.TrueSSOUnlockEnabled);

            // Raising the engine's unlock event plays the server's request; Pump then runs the UI
            // loop, where the client handles it.
            engine.SessionTrueSSOUnlock.Raise(new HorizonSessionTrueSSOUnlock { name = "Engineering Desktop", session = "s-1", token = TestClient.Secure("ticket-t1") });
            client.Pump();

            var url = new Uri(Opened(client));
            Assert.Equal("https://idp.example/SAAS/auth/login", url.GetLeftPart(UriPartial.Path));
            var query = QueryHelpers.ParseQuery(url.Query);
            Assert.Equal("true", query["forceNewAuthentication"]);
            // The unlock launch URL is nested inside the login URL's dest parameter, so it is
            // parsed a second time.
            var dest = new Uri(query["dest"]);
            Assert.Equal("https://idp.example/SAAS/API/1.0/GET/apps/launch/sp-init/Engineering%20Desktop", dest.GetLeftPart(UriPartial.Path));
            var unlock = QueryHelpers.ParseQuery(dest.Query);
            Assert.Equal(["sp1", "unlock", "s-1", "ticket-t1"], new[] { "spID", "action", "sessionGUID", "ticket" }.Select(k => (string)unlock[k]));
            Assert.DoesNotContain(logs.Lines, l => l.Contains("ticket-t1"));
        }
    }
}
