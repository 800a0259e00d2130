/*
 * Checks that the URI launcher opens URIs in the browser, unescaped by default and left escaped
 * when its second argument is false. The opened URLs may be recorded only after Launch returns, so
 * the test polls for each one before the next launch and then compares both in launch order.
 */
using EvteTo.Horizon.Client.Contracts;
using Prism.Ioc;

namespace EvteTo.Horizon.Client.Tests
{
    public class OpenUriTest
    {
        /// <summary>A URI is opened in the browser, unescaped unless the caller says not to.</summary>
        [Fact]
        public void LaunchOpensTheUriInTheBrowser()
        {
            var client = new TestClient();
            var launcher = client.Container.Resolve<IUriLauncherService>();

            launcher.Launch(new Uri("https://portal.example/my%20apps?x=1"));
            WaitForLines(client, 1);
            launcher.Launch(new Uri("https://portal.example/?dest=a%2Fb"), false);
            WaitForLines(client, 2);

            Assert.Equal(["https://portal.example/my apps?x=1", "https://portal.example/?dest=a%2Fb"], client.OpenedUrls());
        }

        private static void WaitForLines(TestClient client, int count)
        {
            // Polls at most 100 times, 50 ms apart (about five seconds), and stops as soon as
            // count URLs are recorded; on timeout it returns quietly and the assertion reports the
            // failure.
            for (var i = 0; i < 100 && client.OpenedUrls().Length < count; i++)
            {
                Thread.Sleep(50);
            }
        }
    }
}
