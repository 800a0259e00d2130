/*
 * Stores the launch settings for one farm or desktop, with mutable defaults such as a large window
 * layout and empty monitor and USB sets.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Preferences
{
    public class SessionPreference : ISessionPreference
    {
        /// <summary>
        /// Null leaves the choice to the entitlement's default protocol.
        /// </summary>
        public RemoteProtocol? Protocol { get; set; }

        public DesktopLayout DesktopLayout { get; set; } = DesktopLayout.WINDOW_LARGE;

        public IList<int> SelectedMonitors { get; set; } = new List<int>();

        public int LastMonitorIndex { get; set; }

        public int RemoteSystemDPI { get; set; }

        public int ResolutionWidth { get; set; }

        public int ResolutionHeight { get; set; }

        public int CustomWidth { get; set; }

        public int CustomHeight { get; set; }

        public bool AutoConnectUsbOnStartup { get; set; }

        public bool AutoConnectUsbOnInsert { get; set; }

        /// <summary>
        /// Tuple compares by value, so a pair that is already present is kept only once; both sets
        /// start empty.
        /// </summary>
        public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnStartup { get; set; } = new();

        public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnInsert { get; set; } = new();

        /// <summary>
        /// The multi-session choices stored by entitlement id.
        /// </summary>
        public Dictionary<string, bool> MultiSessionEnabled { get; } = new();

        /// <summary>
        /// Returns null when the id is null or has no stored choice, which keeps "never chosen"
        /// distinct from false.
        /// </summary>
        public bool? GetMultiSessionEnabled(string entitlementId) =>
            entitlementId != null && MultiSessionEnabled.TryGetValue(entitlementId, out bool enabled) ? enabled : null;
    }
}
