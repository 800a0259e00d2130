/*
 * Tests the order in which queued and automatic launches run after sign-in, and how a pending list
 * refresh holds back other actions. Each test starts from a fresh client whose broker requires one
 * Kerberos step. The broker lists an auto-connect desktop, an extra lab desktop and a
 * prelaunchable third entitlement. A subscriber records each launching entitlement id in order.
 * Requests are queued before the password is submitted, so they all wait for login and run in one
 * pump.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Tests;

/// <summary>EntitlementActionScheduler: which launch goes first, and what a pending refresh holds back.</summary>
public class SchedulerOrderTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so these fields start fresh every time.
    /// </summary>
    private readonly TestClient client = new();
    private readonly List<string> launched = new();

    public SchedulerOrderTest()
    {
        client.BrokerData.AuthSteps = [HorizonAuthType.Kerberos];
        // Marks the third broker entitlement as prelaunchable, which makes it the last launch in
        // the default order.
        client.BrokerData.Entitlements[2].CanPreLaunch = true;
        client.BrokerData.Entitlements.Add(new StandInEntitlement { Id = "desktop-ops", Name = "Operations Desktop", AutoConnect = true });
        client.BrokerData.Entitlements.Add(new StandInEntitlement { Id = "desktop-lab", Name = "Lab Desktop" });
        // Records entitlement ids as SessionLaunchingEvent is published, giving the order the
        // assertions compare.
        client.Aggregator.GetEvent<SessionLaunchingEvent>().Subscribe(e => launched.Add(e.Entitlement.Id), Prism.Events.ThreadOption.PublisherThread);
    }

    private IServer SignInWith(params EntitlementLaunchRequest[] requests)
    {
        var server = client.Connect();
        foreach (var request in requests)
        {
            server.RequestEntitlementAction(request);
        }
        // Completes the Kerberos step; the pump that follows runs the login and then the scheduler
        // over everything queued.
        server.SubmitWindowsPassword("alice", TestClient.Secure("Secret1!"), "CORP");
        client.Pump();
        return server;
    }

    private EntitlementLaunchRequest Request(string id, bool highPriority = false) =>
        new(client.ServerService) { Entitlement = id, HighPriority = highPriority };

    [Fact]
    public void ParametricThenUserThenDesktopAutoConnectThenPrelaunch()
    {
        SignInWith(Request("desktop-lab"), Request("desktop-eng", highPriority: true));

        // The high-priority request goes first, then the plain user request, then the auto-connect
        // desktop, then the prelaunch.
        Assert.Equal(["desktop-eng", "desktop-lab", "desktop-ops", "appsession-farm-apps"], launched);
    }

    /// <summary>The policy's desktop goes first and drops the automatic launches; queued requests are kept.</summary>
    [Fact]
    public void GpoLockedDesktopGoesFirstAndCancelsAutomaticLaunches()
    {
        // Names the locked desktop by policy; the test expects it to run ahead of everything else.
        client.Policies.DesktopName = "Engineering Desktop";

        SignInWith(Request("desktop-lab"));

        // The auto-connect and prelaunch launches are dropped, but the queued lab request still
        // runs after the policy desktop.
        Assert.Equal(["desktop-eng", "desktop-lab"], launched);
        Assert.True(client.ServerService.IsBackgroundEnforced);
    }

    [Fact]
    public void SingleAutoConnectLaunchesTheOnlyEntitlementOnce()
    {
        client.Policies.SingleAutoConnect = true;
        // Leaves only the auto-connect desktop, so the single-auto-connect policy has exactly one
        // candidate.
        client.BrokerData.Entitlements.RemoveAll(e => e.Id != "desktop-ops");

        SignInWith();

        Assert.Equal(["desktop-ops"], launched);
    }

    /// <summary>A pending refresh runs alone; the queued launch waits for the reload.</summary>
    [Fact]
    public void PendingRefreshHoldsOtherActions()
    {
        // Removing the auto-connect desktop keeps the sign-in from adding a launch that would mix
        // with the one under test.
        client.BrokerData.Entitlements.RemoveAll(e => e.Id == "desktop-ops");
        var server = SignInWith();
        launched.Clear();
        server.RequestRefreshLaunchItemList(false);
        server.RequestEntitlementAction(Request("desktop-lab"));

        // Only the refresh runs here; the launch request stays queued, so no launch is pending
        // yet.
        server.ProcessEntitlementRequest();
        Assert.False(server.HasPendingLaunch);
        // The pump completes the reload, and only then does the held-back lab launch run.
        client.Pump();

        Assert.Equal(["desktop-lab"], launched);
    }
}
