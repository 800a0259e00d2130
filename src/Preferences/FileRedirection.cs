/*
 * Holds the per-application extension lists for file redirection; both constructors leave
 * AppExtensionInfos non-null, because the parameterless one and a null argument each produce an
 * empty list.
 */
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Preferences
{
    public class FileRedirection : IFileRedirection
    {
        public FileRedirection()
            : this(new List<IAppExtensionInfo>())
        {
        }

        public FileRedirection(List<IAppExtensionInfo> appExtensionInfos)
        {
            AppExtensionInfos = appExtensionInfos ?? new List<IAppExtensionInfo>();
        }

        public IEnumerable<IAppExtensionInfo> AppExtensionInfos { get; }
    }
}
