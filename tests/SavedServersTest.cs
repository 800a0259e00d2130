/*
 * Checks the server service's cache of server instances against saved preferences. Two preferences
 * are saved, GetAll and Resolve are compared for identity, and then Release and DeleteServer are
 * shown to drop the cached instance.
 */
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Preferences;
using Prism.Events;

namespace EvteTo.Horizon.Client.Tests
{
    public class SavedServersTest
    {
        /// <summary>
        /// GetAll gives one server per saved preference; Resolve gives one instance per authority until it is
        /// released; DeleteServer forgets the server and says so.
        /// </summary>
        [Fact]
        public void ServersAreResolvedOncePerAuthorityAndDeleted()
        {
            var client = new TestClient();
            var service = client.ServerService;
            client.Preference.SaveServer(new ServerPreference(new Uri("https://a.example")));
            client.Preference.SaveServer(new ServerPreference(new Uri("https://b.example:8443")));
            var changed = 0;
            client.Aggregator.GetEvent<ServersChangedEvent>().Subscribe(() => changed++, ThreadOption.PublisherThread);

            var all = service.GetAll();
            var a = service.Resolve(new Uri("https://A.example/portal?x=1"));
            Assert.Equal([a, service.Resolve(new Uri("https://b.example:8443/"))], all);
            // Without the explicit 8443 port the authority differs, so a separate instance is
            // built.
            Assert.NotSame(all[1], service.Resolve(new Uri("https://b.example")));

            // After Release the cache no longer holds a, so the next Resolve of the same authority
            // yields a new object.
            service.Release(a);
            var again = service.Resolve(new Uri("https://a.example"));
            Assert.NotSame(a, again);

            // Deleting removes the preference, publishes ServersChangedEvent once, and leaves
            // nothing cached for a later Resolve to return.
            service.DeleteServer(again);
            Assert.Equal(["https://b.example:8443/"], client.Preference.Servers.Select(s => s.Uri.ToString()));
            Assert.Equal(1, changed);
            Assert.NotSame(again, service.Resolve(new Uri("https://a.example")));
        }
    }
}
