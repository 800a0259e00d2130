/*
 * Converts an SDK installation file description into the client's IInstallationFileInfo form.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Contracts
{
    public interface IInstallationFileInfoFactory
    {
        IInstallationFileInfo Create(IHorizonInstallationFileInfo fileInfo);
    }
}
