/*
 * Holds one server's remembered settings, plus two lazily filled maps of per-farm and per-desktop
 * session preferences. GetFarm and GetDesktop never return null: an unknown id gets a new default
 * SessionPreference that is stored at once, so changes made to the returned object persist.
 */
using System.Security;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Preferences
{
    public class ServerPreference : IServerPreference
    {
        private readonly Dictionary<string, SessionPreference> farms = new();
        private readonly Dictionary<string, SessionPreference> desktops = new();

        public ServerPreference(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }

        /// <summary>
        /// Changed only through SetSecondaryUri, and null until that is called.
        /// </summary>
        public Uri SecondaryUri { get; private set; }

        public void SetSecondaryUri(Uri uri) => SecondaryUri = uri;

        public string Guid { get; set; }

        public string WorkspaceOneHost { get; set; }

        public bool IsValidCertificate { get; set; }

        public bool IsPrivateMode { get; set; }

        public string LastUsername { get; set; }

        public string LastDomain { get; set; }

        public string LastRSAUser { get; set; }

        public bool LastLoginAsCurrentUser { get; set; }

        public SecureString LastRefreshToken { get; set; }

        public bool InstallShortcutEnabled { get; set; } = true;

        public bool InstallShortcutPrompt { get; set; }

        public IList<string> Shortcuts { get; } = new List<string>();

        public bool IsFileRedirEnabled { get; set; } = true;

        public IFileRedirection FileRedirection { get; set; } = new FileRedirection();

        public RemoteProtocol? AppPreferredProtocol { get; set; }

        public bool ShadowSessionFitToViewer { get; set; }

        public ISessionPreference GetFarm(string originId) => Lookup(farms, originId);

        public ISessionPreference GetDesktop(string id) => Lookup(desktops, id);

        private static SessionPreference Lookup(Dictionary<string, SessionPreference> preferences, string id)
        {
            // Null ids share the empty-string key, because Dictionary keys cannot be null;
            // GetFarm(null) and GetFarm("") therefore return the same object.
            id ??= string.Empty;
            // Keys compare ordinally and case-sensitively, and farms and desktops are separate
            // maps, so the same id can have one entry in each.
            if (!preferences.TryGetValue(id, out var preference))
            {
                preference = new SessionPreference();
                preferences.Add(id, preference);
            }

            return preference;
        }
    }
}
