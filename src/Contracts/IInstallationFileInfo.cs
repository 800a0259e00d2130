namespace EvteTo.Horizon.Client.Contracts
{
    /// <summary>
    /// An installable file's identity, its offered and installed versions, its install flag and
    /// whether it is up to date.
    /// </summary>
    public interface IInstallationFileInfo
    {
        bool UpToDate { get; }
        InstallFileFlag InstallFlag { get; }
        string Id { get; }
        string Version { get; }
        string InstalledVersion { get; }
        string Name { get; }
    }
}
