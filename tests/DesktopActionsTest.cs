using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Tests;

public class DesktopActionsTest
{
    /// <summary>
    /// Reset, restart, log off and log off-and-reconnect reach the broker (a refused one says so);
    /// resetting all application sessions ends them after the refresh they wait for.
    /// </summary>
    [Fact]
    public void DesktopActionsReachTheBrokerAndResetAllEndsApplicationSessions()
    {
        var client = new TestClient();
        var server = client.SignIn();
        var resets = client.Capture<ResetApplicationsEvent, IServer>();
        server.RequestLaunch(server.LookupEntitlement("desktop-eng"), null);
        client.Pump();
        var first = server.Sessions.Single();

        Assert.True(server.ResetDesktop("desktop-eng"));
        Assert.True(server.RestartDesktop("desktop-eng"));
        Assert.False(server.RestartDesktop("app-editor"));
        Assert.True(server.LogoffDesktopAndReconnect("desktop-eng"));
        client.Pump();
        Assert.NotSame(first, Assert.Single(server.Sessions));
        Assert.True(server.LogoffDesktop("desktop-eng"));
        client.Pump();
        Assert.Empty(server.Sessions);

        server.RequestLaunch(server.LookupEntitlement("appsession-farm-apps"), null);
        client.Pump();
        Assert.Contains(server.Sessions, s => s.Id == "session-farm-apps-1");
        server.ResetAllApplicationSessions();
        client.Pump();
        Assert.Same(server, Assert.Single(resets));
        Assert.Empty(server.Sessions);
    }
}
