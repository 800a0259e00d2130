/*
 * Launches the engineering desktop with protocol and layout parameters and checks the engine
 * session and the launching event. It then drives a refused launch, an engine retry, a protocol
 * switch and a cancel, and checks that each publishes its own event after a single Pump.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Tests;

public class LaunchTest
{
    /// <summary>
    /// RequestLaunch starts a session with the chosen protocol and layout; a refused launch,
    /// a retry, a protocol mismatch and a cancel each reach their event.
    /// </summary>
    [Fact]
    public void RequestLaunchStartsTheSessionAndLaunchTroubleIsReported()
    {
        var client = new TestClient();
        var server = client.SignIn();
        var engine = TestClient.Engine(server);
        var launching = client.Capture<SessionLaunchingEvent, SessionLaunchingEventArgs>();
        var failed = client.Capture<LaunchFailedEvent, LaunchFailedEventArgs>();
        var retries = client.Capture<EntitlementLaunchRetryEvent, EntitlementLaunchRetryEventArgs>();
        var switches = client.Capture<SwitchProtocolEvent, SwitchProtocolEventArgs>();
        var cancels = client.Capture<EntitlementLaunchCancelledEvent, IServer>();

        var parameters = new LaunchParameters { DesktopProtocol = RemoteProtocol.RDP, DesktopLayout = DesktopLayout.WINDOW_SMALL };
        Assert.True(server.RequestLaunch(server.LookupEntitlement("Engineering Desktop"), parameters));
        client.Pump();

        var session = Assert.Single(engine.Sessions);
        // The parameter's RDP and WINDOW_SMALL reach the engine session as the engine's own
        // protocol and layout values.
        Assert.Equal((HorizonProtocol.PROTOCOL_RDP, HorizonDesktopLayout.WINDOW_SMALL), (session.Protocol, session.DesktopLayout));
        Assert.Equal("desktop-eng", Assert.Single(launching).Entitlement.Id);

        // An entitlement made with RequireEntitlement is unknown to the broker, so RequestLaunch
        // returns false; the failure event naming it arrives after the pump.
        Assert.False(server.RequestLaunch(server.RequireEntitlement("gone", "Gone Desktop", EntitlementType.Desktop), null));
        // Retry and protocol-switch infos are raised as the engine would raise them, keyed by
        // entitlement id.
        engine.LaunchRetry.Raise(new HorizonLaunchRetryInfo { launchItemId = "desktop-eng", retryTimeoutSeconds = 30 });
        engine.LaunchSwitchProtocol.Raise(new HorizonProtocolSwitchInfo { launchItemId = "desktop-eng", existingProtocol = HorizonProtocol.PROTOCOL_BLAST });
        server.CancelLaunchItemConnect();
        client.Pump();

        Assert.Contains("Gone Desktop", Assert.Single(failed).ErrorMessage);
        Assert.Equal(("desktop-eng", 30u), (retries[0].EntitlementId, retries[0].RetryTimeoutSeconds));
        // The engine's BLAST is reported as the client's RemoteProtocol.BLAST.
        Assert.Equal(("desktop-eng", RemoteProtocol.BLAST), (switches[0].EntitlementId, switches[0].ExistingProtocol));
        Assert.Same(server, Assert.Single(cancels));
    }
}
