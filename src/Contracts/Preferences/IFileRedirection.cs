/*
 * Groups IAppExtensionInfo entries; IServerPreference.FileRedirection holds one and is never null.
 */
namespace EvteTo.Horizon.Client.Contracts.Preferences
{
    public interface IFileRedirection
    {
        IEnumerable<IAppExtensionInfo> AppExtensionInfos { get; }
    }
}
