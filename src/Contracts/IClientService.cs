/*
 * The client engine's lifecycle together with facts about the host: the build and version, the
 * network identity and hardware decoding support. A few members are write-only settings.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IClientService
    {
        nint MainWindowHandle { set; }

        void SetupLogger();
        /// <summary>
        /// Program treats false as a failed start and exits with code 1 without running the loop.
        /// Uninitialize is called only after the loop has ended.
        /// </summary>
        bool Initialize();
        void Uninitialize();

        string ProductBuild { get; }
        string MarketVersion { get; }
        string HelpURL { get; }
        string CopyrightYears { get; }
        bool AllowDataSharing { set; }
        bool LaunchedByPartnerAPI { get; }
        string Domain { get; }
        string HostName { get; }
        string IpAddress { get; }
        string MacAddress { get; }
        bool NoEvteToAddins { get; set; }
        bool HardwareSupportsHEVC { get; }
        bool HardwareSupportsHEVCYUV444 { get; }
        bool HardwareSupportsHEVCHDR { get; }
        bool HardwareSupportsAV1 { get; }
    }
}
