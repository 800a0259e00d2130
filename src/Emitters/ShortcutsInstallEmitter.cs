using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Models.Emitters
{
    /// <summary>
    /// Installs the shortcuts the broker configured, once per login, after the icons are ready.
    /// The install-then-quit parameter wins over the server preference; otherwise the preference
    /// decides, and when it says to prompt the UI is asked and answers through
    /// <see cref="IServer.UserConfirmedShortcutsInstall"/>.
    /// </summary>
    public class ShortcutsInstallEmitter
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IParametricPreference parametricPreference;
        private readonly IServer server;
        private readonly IServerService serverService;
        private SubscriptionToken shortcutsUpdatedToken;
        private bool emitted;

        /// <summary>
        /// No group policy governs shortcut installation, so the policies are not consulted.
        /// </summary>
        public ShortcutsInstallEmitter(IEventAggregator eventAggregator, IGroupPolicies groupPolicies,
            IParametricPreference parametricPreference, IServer server, IServerService serverService)
        {
            this.eventAggregator = eventAggregator;
            this.parametricPreference = parametricPreference;
            this.server = server;
            this.serverService = serverService;
        }

        public void InstallShortcuts()
        {
            // Icons are downloaded again after every entitlement refresh; only the first time counts.
            if (emitted)
            {
                return;
            }
            emitted = true;

            bool thenQuit = parametricPreference?.InstallShortcutsThenQuit == true;
            if (!server.IsShortcutsConfigured())
            {
                // Nothing to install, so an install-then-quit run is finished already.
                if (thenQuit)
                {
                    serverService.Shutdown(true);
                }
                return;
            }

            if (thenQuit)
            {
                shortcutsUpdatedToken = eventAggregator.GetEvent<ShortcutsUpdatedEvent>()
                    .Subscribe(OnShortcutsUpdated, ThreadOption.UIThread, true);
                server.InstallShortcuts();
            }
            else if (server.ServerPreference.InstallShortcutPrompt)
            {
                eventAggregator.GetEvent<ShortcutsInstallPromptEvent>().Publish(server);
            }
            else if (server.ServerPreference.InstallShortcutEnabled)
            {
                server.InstallShortcuts();
            }
        }

        private void OnShortcutsUpdated(ShortcutsUpdatedEventArgs args)
        {
            if (args.Server != server || !args.IsInstalled)
            {
                return;
            }

            shortcutsUpdatedToken?.Dispose();
            shortcutsUpdatedToken = null;
            serverService.Shutdown(true);
        }
    }
}
