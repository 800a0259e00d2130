/*
 * Contract for one remote session: its identity and kind flags, protocol and layout, the saved
 * ISessionPreference, and controls for USB, storage drives, redirection, keyboard and window
 * state. Connect takes the user's IPreference, and Server links back to the owning IServer.
 */
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Contracts
{
    public interface ISession
    {
        string Id { get; }
        string Name { get; }
        IServer Server { get; }
        bool IsDesktop { get; }
        bool IsApplication { get; }
        bool IsCollaboration { get; }
        bool CanReset { get; }
        bool CanRestart { get; }
        RemoteProtocol Protocol { get; }
        DesktopLayout DesktopLayout { get; }
        ISessionPreference Preference { get; }
        List<IRunningApplication> RunningApplications { get; }
        /// <summary>
        /// Set-only, as is AllowDisplayScaling below, so callers cannot read back what they set.
        /// </summary>
        bool ClientEnableMMR { set; }
        UsbSessionState UsbSessionState { get; }
        StorageDriveSessionState StorageDriveSessionState { get; }
        bool AutoConnectUsbOnInsert { get; set; }
        /// <summary>
        /// Each Tuple&lt;int, int&gt; is a vendor and product id pair, matching IUsbDevice Vid and
        /// Pid, and the same type ISessionPreference stores.
        /// </summary>
        void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidpidList);
        bool AllowDisplayScaling { set; }
        bool AutoConnectUsbOnStartup { get; set; }
        void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidpidList);
        bool HasRemotableContent { get; }
        bool IsMeaningful { get; }
        bool InPrelaunchMode { get; }
        /// <summary>
        /// An int count of minutes, per its name suffix.
        /// </summary>
        int LogoffAfterDisconnectMins { get; }
        bool IsForeverSession { get; }
        bool IsSyncToggleKeysSupported { get; }
        bool IsMultiLaunchMode { get; }
        bool IsRelativeMouseSupported { get; }
        bool RelativeMouseEnabled { get; set; }
        bool IsFullscreen { get; }

        void AddRedirectUrl(string url);
        bool Connect(IPreference preference);
        void Disconnect();
        void SetLocalIMEEnable(bool enabled);
        void SetEnableWebRTCRedirection(bool enabled);
        bool ApplyFolderRedirectionSetting(bool autoAccessRemovable, IList<string> sharingFolders);
        void SetGeolocationRedirectionEnabled(bool enabled);
        /// <summary>
        /// Returned items carry their own Connect, Disconnect and state-change events.
        /// </summary>
        List<IUsbDevice> EnumerateUsbDevices();
        List<IStorageDrive> EnumerateStorageDrives();
        void SetWebrtcSharingPerm(bool allowed);
        string GetJumpListIconWithPath();
        void SetFitToViewer(bool fitToViewer);
        /// <summary>
        /// ToggleKey is a flag set, so keys combine; CapsLock with NumLock is 1 | 2 = 3.
        /// </summary>
        void SetAutoSyncToggleKeysMode(ToggleKey toggleKeys);
        /// <summary>
        /// Key and modifier are raw uints; this contract gives no encoding.
        /// </summary>
        void AddHookedHotKey(uint key, uint modifier);
        void SwitchTo();
        /// <summary>
        /// Delay is a uint count of milliseconds.
        /// </summary>
        void RequestGrab(uint delayMS);
        void RequestUngrab();
        void Minimize();
    }
}
