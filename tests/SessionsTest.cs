/*
 * Tests one RDP desktop launch end to end. Sharing preferences and an RDP colour-depth policy are
 * set first. Subscribers record the session events in order, and the test checks the engine's
 * session for folder redirection, RDP settings and hot-key registration. It then checks switching,
 * minimizing, grabbing, and that the session is removed on disconnect.
 */
using Prism.Events;
using Prism.Ioc;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Desktop;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Tests;

public class SessionsTest
{
    /// <summary>
    /// A launched RDP desktop becomes a session of the server, connected with folder sharing,
    /// RDP settings and hot keys, its events published; it can be switched to, minimized and
    /// grabbed, and is removed when it ends.
    /// </summary>
    [Fact]
    public void LaunchedDesktopIsConnectedServedAndRemovedWhenItEnds()
    {
        var client = new TestClient();
        // These preferences and the colour-depth policy are read at launch, and the engine
        // session's FolderRedirection and RdpSettings should reflect them.
        client.Preference.SharingDirectories = ["/home/alice/Documents"];
        client.Preference.SharingAccessRemovable = true;
        client.Policies.RdpColorDepth = 16;
        var server = client.SignIn();
        var order = new List<string>();
        // Each handler appends its stage name, so the list shows the publish order of connecting,
        // loading, connected and finally disconnected.
        client.Aggregator.GetEvent<SessionConnectingEvent>().Subscribe(_ => order.Add("connecting"), ThreadOption.PublisherThread);
        client.Aggregator.GetEvent<SessionLoadingEvent>().Subscribe(_ => order.Add("loading"), ThreadOption.PublisherThread);
        client.Aggregator.GetEvent<SessionConnectedEvent>().Subscribe(_ => order.Add("connected"), ThreadOption.PublisherThread);
        client.Aggregator.GetEvent<SessionDisconnectedEvent>().Subscribe(_ => order.Add("disconnected"), ThreadOption.PublisherThread);
        var switched = client.Capture<SessionSwitchedToEvent, ISession>();
        var minimized = client.Capture<SessionMinimizeRequestedEvent, ISession>();

        server.RequestLaunch(server.LookupEntitlement("desktop-eng"), new LaunchParameters { DesktopProtocol = RemoteProtocol.RDP });
        client.Pump();

        var session = Assert.Single(server.Sessions);
        var sent = Assert.Single(TestClient.Engine(server).Sessions);
        Assert.Equal(["connecting", "loading", "connected"], order);
        Assert.True(sent.FolderRedirection.AllowAccessRemovable);
        Assert.Equal(["/home/alice/Documents"], sent.FolderRedirection.FolderRedirectionList.Select(f => f.FolderPath));
        // The colour depth 16 comes from the policy; the keyboard hook mode and drive redirection
        // are asserted as fixed values for this launch.
        Assert.Equal((16, 2, true), (sent.RdpSettings.ColorDepth, sent.RdpSettings.KeyboardHookMode, sent.RdpSettings.RedirectDrives));
        // The concrete HotKeyService is needed to read RegisteredSessions, which holds only the
        // new session.
        Assert.Same(session, Assert.Single(((HotKeyService)client.Container.Resolve<IHotKeyService>()).RegisteredSessions));

        session.SwitchTo();
        session.Minimize();
        client.ServerService.GrabLastLaunchedDesktop();
        // Two switch events are expected from the three calls above, both for the same session.
        Assert.Equal([session, session], switched);
        Assert.Same(session, Assert.Single(minimized));
        Assert.True(sent.IsGrabbed);

        // Disconnect only ends the session; the pump removes it from the server's list and
        // publishes the final event.
        session.Disconnect();
        client.Pump();
        Assert.Empty(server.Sessions);
        Assert.Equal("disconnected", order.Last());
    }
}
