/*
 * Runs EntitlementLaunchRequest against a signed-in server and checks where each branch leaves its
 * effects: on the engine's copy of the entitlement, on engine sessions, in published events or in
 * URLs the client opens. The helper builds a request for one entitlement and parameter set,
 * executes it and pumps queued events. The shadow test skips the helper so it can look between
 * Execute and Pump.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Tests;

/// <summary>EntitlementLaunchRequest's branches: app link details, open desktop reuse, Titan, shadow, handoff.</summary>
public class EntitlementLaunchRequestTest
{
    private readonly TestClient client = new();
    private readonly IServer server;
    /// <summary>
    /// The engine object for the signed-in server, used to read what a launch actually passed on.
    /// </summary>
    private readonly HorizonServer engine;

    public EntitlementLaunchRequestTest()
    {
        server = client.SignIn();
        engine = TestClient.Engine(server);
    }

    private bool Execute(string entitlement, LaunchParameters parameters)
    {
        // Returns Execute's own result, taken before Pump; pumped effects are only visible through
        // captures.
        var done = new EntitlementLaunchRequest(client.ServerService) { Entitlement = entitlement, ParametricPreference = parameters }.Execute(server);
        client.Pump();
        return done;
    }

    [Fact]
    public void AppLinkCarriesFilesCommandLineAndUrlAndDesktopLinkSwitchesToTheOpenSession()
    {
        var switched = client.Capture<SessionSwitchedToEvent, ISession>();

        Execute("Text Editor", new LaunchParameters { FilePaths = ["/tmp/a.txt"], AppCmdLine = "-n", Url = "https://intra.example/a" });
        Execute("desktop-eng", new LaunchParameters());
        // The second desktop link finds the desktop already open, so its URL goes onto that
        // session and a switch event is published instead of a new launch.
        Assert.True(Execute("desktop-eng", new LaunchParameters { Url = "https://intra.example/d" }));

        var app = (HorizonEntitlement)engine.LookupEntitlement("app-editor");
        Assert.Equal(["/tmp/a.txt"], app.FilePaths);
        Assert.Equal("-n", app.AppCommandLine);
        Assert.Equal(["https://intra.example/a"], app.RedirectUrls);
        var desktop = Assert.Single(engine.Sessions, s => s.IsDesktop);
        Assert.Equal(["https://intra.example/d"], desktop.RedirectUrls);
        Assert.Equal("desktop-eng", Assert.Single(switched).Id);
    }

    [Fact]
    public void TitanLinkRequiresTheEntitlementByIdAndDisplayName()
    {
        var failed = client.Capture<LaunchFailedEvent, LaunchFailedEventArgs>();

        // Execute reports true even though the launch fails; the failure arrives later as a
        // LaunchFailed event that names the display name.
        Assert.True(Execute("cloud-1", new LaunchParameters { TitanVersion = "2", DisplayName = "Cloud Desktop" }));

        Assert.Contains("Cloud Desktop", Assert.Single(failed).ErrorMessage);
    }

    /// <summary>A shadow link for a missing entitlement refreshes and tries once more, then gives up.</summary>
    [Fact]
    public void ShadowLinkForAMissingEntitlementIsTriedOnceMoreAfterARefresh()
    {
        var loaded = client.Capture<EntitlementLoadedEvent, IServer>();
        var request = new EntitlementLaunchRequest(client.ServerService)
        {
            Entitlement = "shadow-1",
            ParametricPreference = new LaunchParameters { ParametricType = ParametricType.ShadowConnect, IsShadowSession = true },
        };

        Assert.True(request.Execute(server));
        // The collaboration entry is recorded as soon as Execute returns, before any pump.
        Assert.Equal(["shadow-1"], engine.CollaborationSessions);
        client.Pump();

        // One load event means one refresh followed the missing entitlement; the shadow session is
        // still absent afterwards, so the request stopped there.
        Assert.Single(loaded);
        Assert.False(server.ContainsShadowSession("shadow-1"));
    }

    [Fact]
    public void WorkspaceOneServerHandsTheLinkOffToThePortal()
    {
        engine.WorkspaceOneHostname = "portal.example";

        Assert.True(Execute("desktop-eng", new LaunchParameters { Entitlement = "desktop-eng" }));

        // The portal URL may be opened after Execute returns, so the test polls for up to five
        // seconds.
        SpinWait.SpinUntil(() => client.OpenedUrls().Length > 0, 5000);
        Assert.Equal("https://portal.example/SAAS/API/1.0/GET/apps/launch/sp-init/desktop-eng?spURL=broker.example&spID=",
            Assert.Single(client.OpenedUrls()));
        // Handing the link off opens no session and leaves the server signed in.
        Assert.Empty(server.Sessions);
        Assert.True(server.IsLoggedIn);
    }
}
