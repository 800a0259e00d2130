/*
 * Wraps an SDK installation file record as read-only properties, translating the SDK install flag
 * into the client's InstallFileFlag.
 */
using System;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    public class InstallationFileInfo : IInstallationFileInfo
    {
        private IHorizonInstallationFileInfo info;
        public InstallationFileInfo(IHorizonInstallationFileInfo info)
        {
            this.info = info;
        }

        /// <summary>
        /// Every property reads the SDK object at call time; nothing is cached.
        /// </summary>
        public bool UpToDate => info.UpToDate;

        public InstallFileFlag InstallFlag
        {
            get
            {
                switch (info.CodeInstallFlag)
                {
                    case HorizonInstallFileFlag.Install:
                        return InstallFileFlag.Install;
                    case HorizonInstallFileFlag.AddOnly:
                        return InstallFileFlag.AddOnly;
                   
                    // Any SDK flag other than Install and AddOnly falls back to Install, so an
                    // unrecognised value is reported as Install.
                    default:
                        return InstallFileFlag.Install;
                }
            }
        }

        public string Id => info.Id;

        public string Version => info.Version;

        public string InstalledVersion => info.InstalledVersion;

        public string Name => info.Name;
    }
}
