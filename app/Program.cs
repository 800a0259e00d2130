/*
 * Runs the client from the command line. It parses the arguments, builds the container, attaches
 * the console front end and starts the engine. When a server URL was given, it asks to connect
 * and, optionally, to launch an entitlement. The main thread then runs the UI loop until quit.
 * Exit code 1 means the engine did not start, 2 means the URL was not recognised, and 0 means a
 * normal end.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.Preferences;

namespace EvteTo.Horizon.Client
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project app -- --serverURL=URL [--userName= --password= --domainName= --entitlement=]
        /// </summary>
        public static int Main(string[] args)
        {
            var loop = new UiLoop();
            var parameters = new CommandLinePreference(args);
            // Only warnings and above are logged. The threshold sends every level to standard
            // error, so standard output carries just the front end's lines.
            using var loggerFactory = LoggerFactory.Create(builder => builder
                .AddConsole(options => options.LogToStandardErrorThreshold = LogLevel.Trace)
                .SetMinimumLevel(LogLevel.Warning));
            var container = CompositionRoot.Build(loop, new GroupPolicies(), new Preference(), parameters, loggerFactory);
            // Created before the services are resolved and started, so it is already subscribed
            // when Startup publishes its first events.
            new ConsoleFrontEnd(container.Resolve<IEventAggregator>(), parameters, Console.Out, loop.Quit);

            var clientService = container.Resolve<IClientService>();
            if (!clientService.Initialize())
            {
                Console.Error.WriteLine("The client engine failed to start.");
                return 1;
            }

            var serverService = container.Resolve<IServerService>();
            serverService.Startup();

            // Without --serverURL nothing connects, but the loop still runs and waits for events.
            if (parameters.ServerURL != null)
            {
                var server = serverService.Resolve(parameters.ServerURL.BuildUri());
                if (server == null)
                {
                    Console.Error.WriteLine($"Not a server URL: {parameters.ServerURL}");
                    return 2;
                }

                new ServerConnectRequest(server, serverService)
                {
                    ParametricPreference = parameters,
                    EntitlementAction = parameters.Entitlement == null ? null :
                        new EntitlementLaunchRequest(serverService) { Entitlement = parameters.Entitlement, ParametricPreference = parameters }
                }.Invoke();
            }

            // End of standard input shuts the client down, as closing its window would.
            new Thread(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                // Posted rather than called, so the shutdown runs on the loop thread like every
                // other service call.
                loop.Post(_ => serverService.Shutdown(true), null);
            }) { IsBackground = true }.Start();

            loop.Run();
            // Reached only after a posted Quit has been processed and Run has returned.
            clientService.Uninitialize();
            return 0;
        }
    }
}
