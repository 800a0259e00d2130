/*
 * Keeps the user's global settings and a list of per-server preferences, matched by URI authority
 * regardless of scheme or letter case. LoadServer returns a stored entry or a fresh unsaved one,
 * and only SaveServer adds an entry to the list, replacing any entry with the same authority in
 * place. Two methods merge values with group policies, and the policy wins whenever it is set.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Preferences
{
    /// <summary>
    /// The user's settings, kept in memory. Servers are found by the authority of their URI.
    /// </summary>
    public class Preference : IPreference
    {
        private readonly List<IServerPreference> servers = new();

        public IEnumerable<IServerPreference> Servers => servers;

        public string GlobalDefaultServer { get; set; }

        public IServerPreference LoadServer(Uri uri) =>
            FindServer(uri) ?? new ServerPreference(new Uri(uri.GetLeftPart(UriPartial.Authority)));

        public void SaveServer(IServerPreference serverPreference)
        {
            int index = IndexOf(serverPreference.Uri);
            if (index < 0)
            {
                servers.Add(serverPreference);
            }
            else
            {
                // Replacing at the same index keeps the list order unchanged across saves.
                servers[index] = serverPreference;
            }
        }

        public IServerPreference FindServer(Uri uri)
        {
            int index = IndexOf(uri);
            return index < 0 ? null : servers[index];
        }

        public void RemoveServer(Uri uri)
        {
            int index = IndexOf(uri);
            if (index >= 0)
            {
                servers.RemoveAt(index);
            }
        }

        private int IndexOf(Uri uri) =>
            uri == null ? -1 : servers.FindIndex(s => string.Equals(s.Uri?.Authority, uri.Authority, StringComparison.OrdinalIgnoreCase));

        public bool AnonymousLoginEnabled { get; set; }

        public bool LoginAsCurrentUser { get; set; }

        public bool HideClientAfterLaunchSession { get; set; }

        public IList<int> AppSelectedMonitors { get; set; } = new List<int>();

        public bool BlastAllowBlastCodec { get; set; } = true;

        public bool BlastAllowH264 { get; set; } = true;

        public bool BlastAllowH264YUV444 { get; set; }

        public bool BlastAllowHEVC { get; set; }

        public bool BlastAllowHEVCYUV444 { get; set; }

        public bool BlastAllowHDR { get; set; }

        public bool BlastAllowAV1 { get; set; }

        public bool BlastThroughProxy { get; set; }

        public bool DataSharingAllowed { get; set; }

        public CertificateVerifyMode CertificateVerification { get; set; } = CertificateVerifyMode.RejectInsecureConnections;

        public ProtocolCertMode ProtocolCertMode { get; set; } = ProtocolCertMode.Disabled;

        public ApplicationReconnectBehavior AppReconnectBehavior { get; set; } = ApplicationReconnectBehavior.AskMe;

        public bool SharingAccessRemovable { get; set; }

        public IEnumerable<string> SharingDirectories { get; set; } = new List<string>();

        /// <summary>
        /// Precedence is group policy, then parametric preference, then this object's own value;
        /// for example, with no policy set and a null parametric preference, the result is
        /// AppReconnectBehavior, which is AskMe by default.
        /// </summary>
        public ApplicationReconnectBehavior CalculateAppReconnectBehavior(IGroupPolicies groupPolicies,
            IParametricPreference parametricPreference) =>
            groupPolicies?.AppReconnectBehavior ?? parametricPreference?.AppReconnectBehavior ?? AppReconnectBehavior;

        public ProtocolCertMode GetProtocolCertMode(IGroupPolicies groupPolicies) =>
            groupPolicies?.ProtocolCertMode ?? ProtocolCertMode;
    }
}
