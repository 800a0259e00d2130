/*
 * Exposes an SDK installation record's up-to-date flag, id and installed version as read-only
 * properties, reading the wrapped object on each access.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    public class InstallationInfo : IInstallationInfo
    {
        private IHorizonInstallationInfo installationInfo;

        public InstallationInfo(IHorizonInstallationInfo installationInfo)
        {
            this.installationInfo = installationInfo;
        }

        public bool UpToDate => installationInfo.UpToDate;
        public string Id => installationInfo.Id;

        public string InstalledVersion => installationInfo.InstalledVersion;
    }
}
