/*
 * Wraps each SDK installation file record in a new InstallationFileInfo model; it keeps no state
 * of its own.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Factories {
  public class InstallationFileInfoFactory : IInstallationFileInfoFactory {
    public IInstallationFileInfo Create ( IHorizonInstallationFileInfo fileInfo ) => new InstallationFileInfo( fileInfo );
  }
}
