namespace EvteTo.Horizon.Client.Tests
{
    public class StartupSeedingTest
    {
        /// <summary>
        /// Startup seeds servers only from a DefaultServer policy that differs from the stored one and is not
        /// blank, and skips entries that make no https URI.
        /// </summary>
        [Theory]
        [InlineData("a.example", "a.example", "", "a.example")]
        [InlineData("x.example", "  ", "", "x.example")]
        [InlineData(null, "ftp://bad.example;;http://a.example:8443", "https://a.example:8443/", "ftp://bad.example;;http://a.example:8443")]
        public void OnlyAChangedPolicySeedsHttpsServers(string stored, string policy, string servers, string global)
        {
            var client = new TestClient();
            client.Preference.GlobalDefaultServer = stored;
            client.Policies.DefaultServer = policy;

            client.ServerService.Startup();

            Assert.Equal(servers, string.Join(";", client.Preference.Servers.Select(s => s.Uri.ToString())));
            Assert.Equal(global, client.Preference.GlobalDefaultServer);
        }
    }
}
