/*
 * Builds the dependency container the client runs on, a Unity-backed Prism container. Ready-made
 * objects go in first as instances: the logger factory, a root logger, a string localizer, the
 * event aggregator, the policies, the preference and an App built over the loop and the launch
 * parameters. Services and factories are then mapped from interface to class, all but one as
 * singletons, and Unity creates each when it is first resolved.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Prism.Events;
using Prism.Ioc;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Desktop;
using EvteTo.Horizon.Client.Models;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.Models.Factories;
using EvteTo.Horizon.Client.Models.Services;

namespace EvteTo.Horizon.Client
{
    /// <summary>
    /// Registers every real class in one container; the program and the tests both build it here.
    /// </summary>
    public static class CompositionRoot
    {
        /// <summary>
        /// Installs the loop as the current context first, so the aggregator and the engine post to it.
        /// </summary>
        public static IContainerExtension Build(UiLoop loop, IGroupPolicies policies, IPreference preference,
            IParametricPreference parameters, ILoggerFactory loggerFactory)
        {
            // SetSynchronizationContext acts on the calling thread only. Build must therefore run
            // on the thread that later calls loop.Run, which is also the thread UiLoop records as
            // its own when it is created.
            SynchronizationContext.SetSynchronizationContext(loop);
            var container = new UnityContainerExtension();

            container.RegisterInstance(loggerFactory);
            // Registered under the plain ILogger type, so every class asking for a non-generic
            // ILogger shares this one logger named after the client.
            container.RegisterInstance(loggerFactory.CreateLogger("EvteTo.Horizon.Client"));
            // Strings are looked up under Resources.Strings in the assembly that defines Server,
            // not in the assembly that calls Build.
            container.RegisterInstance<IStringLocalizer>(
                new ResourceManagerStringLocalizerFactory(Options.Create(new LocalizationOptions()), loggerFactory)
                    .Create("Resources.Strings", typeof(Server).Assembly.GetName().Name));
            // Must be created after the context switch above. Prism's aggregator takes the current
            // synchronization context when it is constructed, and UIThread subscriptions are
            // delivered through that context.
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance(policies);
            container.RegisterInstance(preference);
            // App is built by hand because it needs the loop and the launch parameters, and
            // neither is registered in the container itself.
            container.RegisterInstance<IApplication>(new App(loop, loggerFactory, policies, preference, parameters));

            container.RegisterSingleton<IServerService, ServerService>();
            container.RegisterSingleton<IServerFactory, ServerFactory>();
            container.RegisterSingleton<IClientService, ClientService>();
            container.RegisterSingleton<ISessionService, SessionService>();
            container.RegisterSingleton<IAudioOutService, AudioOutService>();
            container.RegisterSingleton<IPrinterService, PrinterService>();
            container.RegisterSingleton<IRtavService, RtavService>();
            container.RegisterSingleton<IUriLauncherService, UriLauncherService>();
            container.RegisterSingleton<IAuthenticationScreenFactory, AuthenticationScreenFactory>();
            container.RegisterSingleton<ISessionFactory, SessionFactory>();
            container.RegisterSingleton<IEntitlementFactory, EntitlementFactory>();
            container.RegisterSingleton<IInstallationFileInfoFactory, InstallationFileInfoFactory>();
            container.RegisterSingleton<IAuthenticationEndpointFactory, AuthenticationEndpointFactory>();
            // The only mapping not registered as a singleton, so each resolve builds a new
            // endpoint instead of sharing one.
            container.Register<IAuthenticationEndpoint, AuthenticationEndpoint>();

            container.RegisterSingleton<IMonitorService, MonitorService>();
            container.RegisterSingleton<IHotKeyService, HotKeyService>();
            container.RegisterSingleton<IRemoteWindowFactory, RemoteWindowFactory>();
            container.RegisterSingleton<IProcessIdentity, ProcessIdentity>();
            return container;
        }
    }
}
