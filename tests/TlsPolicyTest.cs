using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.SDK;
using Prism.Ioc;

namespace EvteTo.Horizon.Client.Tests
{
    public class TlsPolicyTest
    {
        /// <summary>
        /// The cipher-list policy sets the TLS versions and ciphers only when it enables a version; FIPS mode
        /// keeps TLS 1.2 only, a fixed cipher string when none was given, and certificate checking whatever the
        /// preference says (and with it the trusted-server mode).
        /// </summary>
        [Theory]
        [InlineData("TLSv1.2:ECDHE+AESGCM:!TLSv1.1", false, true, false, "ECDHE+AESGCM")]
        [InlineData("TLSv1.1 AES256", false, false, true, "AES256")]
        [InlineData("ECDHE+AESGCM", false, false, false, null)]
        [InlineData("TLSv1.1:AES256", true, true, false, "AES256")]
        [InlineData(null, true, true, false, "!aNULL:ECDHE+AES")]
        public void CipherListAndFipsMode(string policy, bool fips, bool tls11Off, bool tls12Off, string cipher)
        {
            var client = new TestClient();
            client.Policies.SSLCipherList = policy;
            client.Policies.EnableFIPSMode = fips;
            client.Preference.CertificateVerification = CertificateVerifyMode.NoVerification;
            client.Preference.ProtocolCertMode = ProtocolCertMode.Enabled;

            Assert.True(client.Container.Resolve<IClientService>().Initialize());

            var e = HorizonClient.Current();
            Assert.Equal((tls11Off, tls12Off, cipher), (e.TLSv1_1Disabled, e.TLSv1_2Disabled, e.CipherString));
            Assert.Equal(fips ? HorizonCertificateMode.RejectInsecureConnections : HorizonCertificateMode.NoVerification, e.CertificateMode);
            Assert.Equal(fips ? HorizonProtocolCertMode.Enabled : HorizonProtocolCertMode.Disabled, e.ProtocolCertificateMode);
        }
    }
}
