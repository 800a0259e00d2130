/*
 * Tests shortcut and file-association handling around sign-in. One test sets prompt-first shortcut
 * installation and a saved association on the server's preference. Signing in registers the
 * association and raises a prompt instead of installing shortcuts. Confirming the prompt installs
 * and saves the shortcuts, and Uninstall takes both away with matching events. A second test shows
 * that disabled file redirection unregisters saved associations at sign-in.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Preferences;

namespace EvteTo.Horizon.Client.Tests
{
    public class ShortcutsTest
    {
        /// <summary>
        /// Once the icons are ready: the saved associations are registered, and the shortcuts are
        /// asked for first (the preference says prompt), installed when confirmed and saved.
        /// Uninstall takes both away again.
        /// </summary>
        [Fact]
        public void ShortcutsAndAssociationsInstallAfterIconsAndUninstall()
        {
            var client = new TestClient();
            var prompts = client.Capture<ShortcutsInstallPromptEvent, IServer>();
            var shortcuts = client.Capture<ShortcutsUpdatedEvent, ShortcutsUpdatedEventArgs>();
            var associations = client.Capture<AppAssociationUpdatedEvent, AppAssociationUpdatedEventArgs>();
            // Resolving first returns the instance SignIn reuses, so settings on its preference
            // are in place before sign-in.
            var server = client.ServerService.Resolve(new Uri(TestClient.Broker));
            var preference = server.ServerPreference;
            preference.InstallShortcutPrompt = true;
            preference.FileRedirection = Associations();
            client.SignIn();
            var engine = TestClient.Engine(server);

            // The prompt is raised once for this server and nothing is installed yet, while
            // associations are already registered with the engine.
            Assert.Same(server, prompts.Single());
            Assert.Empty(shortcuts);
            Assert.Equal(".txt", engine.AppAssociations["app-editor"].Extensions.Keys.Single());
            Assert.Equal("app-editor", preference.FileRedirection.AppExtensionInfos.Single().AppId);

            server.UserConfirmedShortcutsInstall(true);
            client.Pump();
            // Confirming installs one shortcut per launch item and clears the prompt flag, so the
            // next sign-in will not ask again.
            Assert.Equal(["Engineering Desktop", "Text Editor"], preference.Shortcuts);
            Assert.False(preference.InstallShortcutPrompt);

            client.ServerService.Uninstall();
            client.Pump();
            Assert.Empty(engine.AppAssociations);
            Assert.Empty(preference.FileRedirection.AppExtensionInfos);
            // The shortcut and association events each fire twice, once when installed or
            // registered and once when removed.
            Assert.Equal([true, false], shortcuts.Select(s => s.IsInstalled));
            Assert.Equal([true, false], associations.Select(a => a.IsRegistered));
        }
            /// <summary>With file redirection disabled, the start unregisters saved associations and none are registered.</summary>
        [Fact]
        public void DisabledFileRedirectionUnregistersAtStart()
        {
            var client = new TestClient();
            client.Policies.DisableFileRedirection = true;
            var associations = client.Capture<AppAssociationUpdatedEvent, AppAssociationUpdatedEventArgs>();
            // The preference is saved before sign-in, so the saved association exists when the
            // policy is applied at start.
            var preference = new ServerPreference(new Uri(TestClient.Broker)) { FileRedirection = Associations() };
            client.Preference.SaveServer(preference);

            client.SignIn();
            Assert.Empty(preference.FileRedirection.AppExtensionInfos);
            // A single unregister event is expected, and no register event follows.
            Assert.Equal([false], associations.Select(a => a.IsRegistered));
        }

        /// <summary>
        /// Builds a file redirection with one app that claims the .txt extension.
        /// </summary>
        private static FileRedirection Associations() =>
            new([new AppExtensionInfo("app-editor", "Text Editor", [new AppExtension(".txt", "Text")])]);
    }
}
