using System.Security;

namespace EvteTo.Horizon.Client.Contracts.Preferences
{
    public interface IServerPreference
    {
        Uri Uri { get; }
        void SetSecondaryUri(Uri uri);
        string Guid { get; set; }
        string WorkspaceOneHost { get; set; }

        bool IsValidCertificate { get; set; }
        bool IsPrivateMode { get; }
        string LastUsername { get; set; }
        string LastDomain { get; set; }
        string LastRSAUser { get; set; }
        bool LastLoginAsCurrentUser { get; set; }
        SecureString LastRefreshToken { get; set; }

        bool InstallShortcutEnabled { get; set; }
        bool InstallShortcutPrompt { get; set; }
        /// <summary>
        /// The names of the installed shortcuts; never null.
        /// </summary>
        IList<string> Shortcuts { get; }

        bool IsFileRedirEnabled { get; }
        /// <summary>
        /// Never null; empty when no associations are stored.
        /// </summary>
        IFileRedirection FileRedirection { get; set; }

        RemoteProtocol? AppPreferredProtocol { get; }
        bool ShadowSessionFitToViewer { get; }

        /// <summary>
        /// The preference of the application farm with this origin id.
        /// </summary>
        ISessionPreference GetFarm(string originId);
        /// <summary>
        /// The preference of the desktop with this id.
        /// </summary>
        ISessionPreference GetDesktop(string id);
    }
}
