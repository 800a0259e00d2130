/*
 * Tests client start-up. After policies and preferences are set, Initialize pushes them into the
 * engine, with policy values taking precedence. Startup is called twice, yet the policy's default
 * servers are seeded and the not-connected state is shown only once. A recording logger factory
 * collects the engine's log lines to check their category and format.
 */
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.SDK;
using Prism.Ioc;

namespace EvteTo.Horizon.Client.Tests
{
    public class StartClientTest
    {
        /// <summary>
        /// Initialize pushes policies, else preferences, into the engine and forwards its log lines by domain;
        /// Startup seeds the policy's servers and, with nothing queued, shows the not-connected state once.
        /// </summary>
        [Fact]
        public void InitializePushesSettingsAndStartupSeedsTheDefaultServers()
        {
            var logs = new Logs();
            var client = new TestClient(loggerFactory: logs);
            // H.264 is set by policy and HEVC only by preference, so the engine should take the
            // policy for one and the preference for the other.
            client.Policies.AllowClientH264 = false;
            client.Preference.BlastAllowHEVC = true;
            client.Policies.SSLCipherList = "TLSv1.2:ECDHE+AESGCM";
            client.Policies.DefaultServer = "a.example;b.example";
            var loggedOut = client.Capture<ServerLoggedOutEvent, IServer>();

            Assert.True(client.Container.Resolve<IClientService>().Initialize());
            client.ServerService.Startup();
            // The second Startup must not seed the servers again or raise a second logged-out
            // event.
            client.ServerService.Startup();
            client.Pump();

            var engine = HorizonClient.Current();
            Assert.False(engine.AllowClientH264);
            Assert.True(engine.AllowClientHEVC);
            // The TLSv1.2 prefix of the policy cipher list enables TLS 1.2 and disables 1.1, and
            // only ECDHE+AESGCM is kept as the cipher string.
            Assert.True(engine.TLSv1_1Disabled);
            Assert.False(engine.TLSv1_2Disabled);
            Assert.Equal("ECDHE+AESGCM", engine.CipherString);
            // Engine log lines appear under the sdk.client category with their trailing newline
            // removed.
            Assert.Contains(logs.Lines, l => l.StartsWith("sdk.client Information Engine initialized") && !l.EndsWith('\n'));
            // The two servers from the semicolon-separated policy are saved in reverse order, b
            // before a.
            Assert.Equal(["https://b.example/", "https://a.example/"], client.Preference.Servers.Select(s => s.Uri.ToString()));
            // The one logged-out event carries no server, since start-up had nothing queued to
            // connect to.
            Assert.Null(Assert.Single(loggedOut));
        }

        /// <summary>Records every log line as "category level message".</summary>
        internal sealed class Logs : ILoggerFactory, ILogger
        {
            /// <summary>
            /// Set only on loggers made by CreateLogger; the factory instance itself keeps it null.
            /// </summary>
            private string category;

            public List<string> Lines { get; private init; } = [];

            /// <summary>
            /// Each new logger shares the factory's Lines list, so every category writes into one
            /// record.
            /// </summary>
            public ILogger CreateLogger(string categoryName) => new Logs { category = categoryName, Lines = Lines };

            /// <summary>
            /// Formats the entry with the caller's formatter and keeps one string per entry,
            /// prefixed with category and level.
            /// </summary>
            public void Log<TState>(LogLevel level, EventId id, TState state, Exception e, Func<TState, Exception, string> format) =>
                Lines.Add($"{category} {level} {format(state, e)}");

            public bool IsEnabled(LogLevel level) => true;

            public IDisposable BeginScope<TState>(TState state) => null;

            public void AddProvider(ILoggerProvider provider)
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
