using System.Net;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;
using Prism.Ioc;

namespace EvteTo.Horizon.Client.Tests
{
    public class ClientInformationTest
    {
        /// <summary>
        /// The client service reports the engine's versions, a help URL for the major version, this machine as
        /// guest, and the hardware codecs; data sharing is handed to the engine.
        /// </summary>
        [Fact]
        public void ClientServiceReportsTheEngineAndThisMachine()
        {
            var client = new TestClient();
            var info = client.Container.Resolve<IClientService>();

            Assert.Equal("8.12.0 (24000001)", info.ProductBuild);
            Assert.Equal("8.12.0", info.MarketVersion);
            Assert.Equal("2012-2025", info.CopyrightYears);
            Assert.StartsWith("https://docs.example/en/Desktop-Client-for-Windows/8/", info.HelpURL);
            StandIn.Data.Client.MarketVersion = "2406";
            Assert.Contains("/Desktop-Client-for-Windows/2406/", info.HelpURL);
            Assert.Equal(Dns.GetHostName(), info.HostName);
            Assert.Equal((true, false, false, false),
                (info.HardwareSupportsHEVC, info.HardwareSupportsHEVCYUV444, info.HardwareSupportsHEVCHDR, info.HardwareSupportsAV1));

            info.AllowDataSharing = true;
            Assert.True(HorizonClient.Current().AllowDataSharing);
        }
    }
}
