/*
 * Tests what an idle timeout that locks a signed-in server does to a launch request, and how each
 * kind of cancel affects it. In the theory, the launch is refused at first, unlocking starts and a
 * re-authentication screen appears. After the password is submitted again, the launch starts only
 * if the cancel was not a re-authentication cancel. The fact turns enforced launch off and checks
 * that a re-authentication cancel still publishes its event and leaves the engine locked.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Tests;

/// <summary>
/// A launch on a locked server unlocks first and is queued at high priority. A plain cancel of
/// the entitlement actions keeps it; a cancelled re-authentication drops it.
/// </summary>
public class SchedulerCancelTest
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LaunchQueuedForUnlockSurvivesCancelButNotCancelledReauthentication(bool reauthenticationCancelled)
    {
        var client = new TestClient();
        var server = client.SignIn();
        var engine = TestClient.Engine(server);
        // Raising the engine's idle timeout locks the server, and pumping lets the client react
        // before the captures subscribe.
        engine.IdleTimeout.Raise(engine);
        client.Pump();
        var unlocking = client.Capture<ServerUnlockingEvent, IServer>();
        var screens = client.Capture<ServerAuthenticateEvent, IAuthenticationScreen>();

        // The refusal and the empty Sessions below show the launch was held rather than started.
        Assert.False(server.RequestLaunch(server.LookupEntitlement("desktop-eng"), null));
        client.Pump();
        Assert.NotEmpty(unlocking);
        Assert.True(Assert.Single(screens).IsReAuthentication);
        Assert.Empty(server.Sessions);

        if (reauthenticationCancelled)
        {
            server.CancelLogin(true);
        }
        else
        {
            server.CancelEntitlementActions();
        }
        client.Pump();
        server.GetStuffBack();
        client.Pump();
        // The password unlocks the engine in both cases, and only the outcome for the held launch
        // differs.
        server.SubmitWindowsPassword("alice", TestClient.Secure("Secret1!"), "CORP");
        client.Pump();

        Assert.False(engine.IsLocked);
        Assert.Equal(!reauthenticationCancelled, server.HasDesktopSession);
    }

    /// <summary>With the scheduler disposed, a cancelled re-authentication still cancels and leaves the server locked.</summary>
    [Fact]
    public void CancelledReauthenticationWithoutScheduler()
    {
        var client = new TestClient();
        var server = client.SignIn();
        var engine = TestClient.Engine(server);
        server.EnforcedLaunchEnabled = false;
        engine.IdleTimeout.Raise(engine);
        client.Pump();
        var screens = client.Capture<ServerAuthenticateEvent, IAuthenticationScreen>();
        var canceled = client.Capture<ServerReAuthCanceledEvent, IServer>();
        server.GetStuffBack();
        client.Pump();

        // The captured screen's flag is passed through, so this is a re-authentication cancel,
        // which must publish exactly one cancel event.
        server.CancelLogin(Assert.Single(screens).IsReAuthentication);
        client.Pump();

        Assert.Same(server, Assert.Single(canceled));
        Assert.True(engine.IsLocked);
    }
}
