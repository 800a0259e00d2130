namespace EvteTo.Horizon.Client.Contracts.Preferences
{
    /// <summary>
    /// Saved launch settings of one desktop or application farm.
    /// </summary>
    public interface ISessionPreference
    {
        RemoteProtocol? Protocol { get; }
        DesktopLayout DesktopLayout { get; }
        IList<int> SelectedMonitors { get; }
        int LastMonitorIndex { get; }
        int RemoteSystemDPI { get; }
        int ResolutionWidth { get; }
        int ResolutionHeight { get; }
        int CustomWidth { get; }
        int CustomHeight { get; }

        bool AutoConnectUsbOnStartup { get; }
        bool AutoConnectUsbOnInsert { get; }
        HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnStartup { get; }
        HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnInsert { get; }

        /// <summary>
        /// The stored multi-session choice for the entitlement, or null when none is stored.
        /// </summary>
        bool? GetMultiSessionEnabled(string entitlementId);
    }
}
