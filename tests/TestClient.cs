using System.Security;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Prism.Ioc;
using EvteTo.Horizon.Client;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.Preferences;
using EvteTo.Horizon.Client.SDK;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvteTo.Horizon.Client.Tests
{
    /// <summary>
    /// The client as the program joins it, on the stand-ins: fresh stand-in data (stubs/standin.json,
    /// changed through StandIn.Data before connecting), the app's UI loop and the composition root.
    /// </summary>
    public sealed class TestClient
    {
        public static readonly string RepoRoot = FindRepoRoot();
        public static readonly string StubsBin = Path.Combine(RepoRoot, "stubs", "bin");
        public const string Broker = "https://broker.example";

        public TestClient(IParametricPreference parameters = null, ILoggerFactory loggerFactory = null)
        {
            StandIn.LoadFile(Path.Combine(RepoRoot, "stubs", "standin.json"));
            var path = Environment.GetEnvironmentVariable("PATH");
            if (!path.StartsWith(StubsBin))
            {
                Environment.SetEnvironmentVariable("PATH", StubsBin + ":" + path);
            }
            File.WriteAllText(BrowserLog, string.Empty);
            Environment.SetEnvironmentVariable("XDG_OPEN_LOG", BrowserLog);
            Container = CompositionRoot.Build(Loop, Policies, Preference, parameters, loggerFactory ?? NullLoggerFactory.Instance);
        }

        public UiLoop Loop { get; } = new UiLoop();
        public GroupPolicies Policies { get; } = new GroupPolicies();
        public Preference Preference { get; } = new Preference();
        public IContainerExtension Container { get; }
        public IServerService ServerService => Container.Resolve<IServerService>();
        public IEventAggregator Aggregator => Container.Resolve<IEventAggregator>();
        public StandInBroker BrokerData => StandIn.Data.Brokers["broker.example"];

        /// <summary>The file the stand-in browser records the URLs it opens in.</summary>
        public string BrowserLog { get; } = Path.Combine(Path.GetTempPath(), "evteto-tests-xdg-open.log");

        public string[] OpenedUrls() => File.ReadAllLines(BrowserLog);

        /// <summary>Runs the UI loop until nothing is left to do.</summary>
        public void Pump() => Loop.RunUntilIdle();

        /// <summary>Every payload of the event from now on, in order.</summary>
        public List<T> Capture<TEvent, T>() where TEvent : PubSubEvent<T>, new()
        {
            var payloads = new List<T>();
            Aggregator.GetEvent<TEvent>().Subscribe(payloads.Add, ThreadOption.PublisherThread);
            return payloads;
        }

        /// <summary>The engine server behind a model server.</summary>
        public static HorizonServer Engine(IServer server) => StandIn.Servers.Last(s => s.Host == server.Uri.Host);

        /// <summary>Starts the service and asks for a connection, as the start does.</summary>
        public IServer Connect(string url = Broker, IParametricPreference parameters = null, IEntitlementAction action = null)
        {
            ServerService.Startup();
            var server = ServerService.Resolve(new Uri(url));
            new ServerConnectRequest(server, ServerService) { ParametricPreference = parameters, EntitlementAction = action }.Invoke();
            Pump();
            return server;
        }

        /// <summary>Connects and answers the disclaimer and the password screens.</summary>
        public IServer SignIn(string user = "alice", string password = "Secret1!", IParametricPreference parameters = null)
        {
            var screens = Capture<ServerAuthenticateEvent, IAuthenticationScreen>();
            var server = Connect(parameters: parameters);
            screens.Single(s => s.Name == "Disclaimer").Server.ContinueAuthentication();
            Pump();
            server.SubmitWindowsPassword(user, Secure(password), "CORP");
            Pump();
            return server;
        }

        public static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (var c in text)
            {
                secure.AppendChar(c);
            }
            return secure;
        }

        private static string FindRepoRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "standin.json")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}
