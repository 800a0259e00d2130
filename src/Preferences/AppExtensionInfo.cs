/*
 * Immutable description of an application and its extensions; a null list becomes empty, so
 * Extensions is never null, and a list that is passed in is kept by reference, not copied.
 */
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Preferences
{
    public class AppExtensionInfo : IAppExtensionInfo
    {
        public AppExtensionInfo(string appId, string appName, List<IAppExtension> extensions)
        {
            AppId = appId;
            AppName = appName;
            Extensions = extensions ?? new List<IAppExtension>();
        }

        public string AppId { get; }

        public string AppName { get; }

        public IEnumerable<IAppExtension> Extensions { get; }
    }
}
