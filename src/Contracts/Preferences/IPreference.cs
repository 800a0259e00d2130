namespace EvteTo.Horizon.Client.Contracts.Preferences
{
    /// <summary>
    /// The user's own settings and the saved servers.
    /// </summary>
    public interface IPreference
    {
        /// <summary>
        /// The saved preference of the server, or a new unsaved one for its authority.
        /// </summary>
        IServerPreference LoadServer(Uri uri);
        void SaveServer(IServerPreference serverPreference);
        /// <summary>
        /// Null when the server is not saved.
        /// </summary>
        IServerPreference FindServer(Uri uri);
        void RemoveServer(Uri uri);
        IEnumerable<IServerPreference> Servers { get; }
        string GlobalDefaultServer { get; set; }

        bool AnonymousLoginEnabled { get; }
        bool LoginAsCurrentUser { get; }
        bool HideClientAfterLaunchSession { get; }
        IList<int> AppSelectedMonitors { get; }

        bool BlastAllowBlastCodec { get; }
        bool BlastAllowH264 { get; }
        bool BlastAllowH264YUV444 { get; }
        bool BlastAllowHEVC { get; }
        bool BlastAllowHEVCYUV444 { get; }
        bool BlastAllowHDR { get; }
        bool BlastAllowAV1 { get; }
        bool BlastThroughProxy { get; }
        bool DataSharingAllowed { get; }

        CertificateVerifyMode CertificateVerification { get; }

        bool SharingAccessRemovable { get; }
        IEnumerable<string> SharingDirectories { get; }

        /// <summary>
        /// The policy, else the launch parameter, else the user's own setting.
        /// </summary>
        ApplicationReconnectBehavior CalculateAppReconnectBehavior(IGroupPolicies groupPolicies,
            IParametricPreference parametricPreference);

        /// <summary>
        /// The policy, else the user's own setting.
        /// </summary>
        ProtocolCertMode GetProtocolCertMode(IGroupPolicies groupPolicies);
    }
}
