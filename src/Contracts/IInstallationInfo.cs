/*
 * Whether an installation is up to date, with its id and installed version.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IInstallationInfo
    {
        bool UpToDate { get; }
        string Id { get; }
        string InstalledVersion { get; }
    }
}
