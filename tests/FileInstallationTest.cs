/*
 * Follows the broker's single installable file from the ready notice at sign-in, through its
 * out-of-date listing, to installation and the per-file and overall done events.
 */
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Tests
{
    public class FileInstallationTest
    {
        /// <summary>The broker's file is listed out of date, installed, then reported done and all done.</summary>
        [Fact]
        public void FilesAreListedInstalledAndReported()
        {
            var client = new TestClient();
            var ready = client.Capture<FileInstallInfoAllReadyEvent, FileInstallInfoAllReadyEventArgs>();
            var done = client.Capture<FileInstallDoneEvent, FileInstallDoneEventArgs>();
            var allDone = client.Capture<FileInstallAllDoneEvent, FileInstallAllDoneEventArgs>();
            var server = client.SignIn();
            // The ready event is already captured right after sign-in, without a Pump.
            Assert.Same(server, ready.Single().Server);

            var file = server.GetInstallationFileInfo().Single();
            Assert.True(file is { Id: "addin-printing", Version: "2.1.0", UpToDate: false });

            Assert.True(server.StartFileInstallation([file.Id]));
            client.Pump();
            // After the pump the file reports the installed version and is up to date.
            Assert.True(done.Single().Info is { Id: "addin-printing", InstalledVersion: "2.1.0", UpToDate: true });
            Assert.Same(server, allDone.Single().Server);
        }
    }
}
