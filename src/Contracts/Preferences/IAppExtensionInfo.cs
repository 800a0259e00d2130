/*
 * One application's id and name, with its IAppExtension entries.
 */
namespace EvteTo.Horizon.Client.Contracts.Preferences
{
    public interface IAppExtensionInfo
    {
        string AppId { get; }
        string AppName { get; }
        IEnumerable<IAppExtension> Extensions { get; }
    }
}
