/*
 * Launches a desktop and an application with settings drawn from policy, launch parameters, saved
 * server preferences and defaults. It reads the engine's copy of the entitlement to see which
 * source won. The theory fills in saved desktop preferences on every run and adds parameters and
 * policy only at the levels that need them. The application test layers the sources one launch at
 * a time.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Preferences;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Tests;

/// <summary>Server.PrepareLaunch: policy, then launch parameter, then saved preference, then default.</summary>
public class LaunchPrecedenceTest
{
    [Theory]
    [InlineData("policy")]
    [InlineData("parameter")]
    [InlineData("preference")]
    public void DesktopSettingsComeFromPolicyThenParameterThenPreference(string level)
    {
        var client = new TestClient();
        var server = client.SignIn();
        // Saved preferences are set at every level, so the higher levels show that parameters and
        // policy outrank them.
        var saved = (SessionPreference)server.ServerPreference.GetDesktop("desktop-eng");
        saved.Protocol = RemoteProtocol.RDP;
        saved.DesktopLayout = DesktopLayout.CUSTOM;
        (saved.CustomWidth, saved.CustomHeight) = (800, 600);
        saved.SelectedMonitors = [1];
        saved.LastMonitorIndex = 1;
        saved.AutoConnectUsbDevicesOnStartup = [Tuple.Create(2385, 5734)];
        // At the preference level no parameters are passed, leaving the saved values as the
        // highest source.
        var parameters = level == "preference" ? null : new LaunchParameters
        {
            DesktopProtocol = RemoteProtocol.PCOIP,
            DesktopLayout = DesktopLayout.MULTIMONITOR,
            Monitors = [0, 1],
            AutoConnectUsbOnStartup = true,
        };
        // Policy sets only layout and USB start-up, so protocol and monitors still come from the
        // parameters in the policy row.
        if (level == "policy")
        {
            client.Policies.DesktopLayout = DesktopLayout.WINDOW_SMALL;
            client.Policies.AutoConnectUsbOnStartup = false;
        }

        server.RequestLaunch(server.LookupEntitlement("desktop-eng"), parameters);

        var sent = (HorizonEntitlement)TestClient.Engine(server).LookupEntitlement("desktop-eng");
        var got = (sent.PreferredProtocol, sent.DesktopLayout, string.Join(",", sent.Monitors),
            sent.ViewSize.Width, sent.ViewSize.Height, sent.AutoConnectUsbOnStartup, sent.AutoConnectUsbDevicesOnStartup?.Count);
        // Policy row: WINDOW_SMALL at 1024 by 768 and USB off, with PCOIP and monitors 0,1 from
        // parameters. Parameter row: MULTIMONITOR at 3200 by 1080 with USB on. Preference row:
        // RDP, CUSTOM at 800 by 600, monitor 1 and the one saved USB device.
        var expected = level switch
        {
            "policy" => (HorizonProtocol.PROTOCOL_PCOIP, HorizonDesktopLayout.WINDOW_SMALL, "0,1", 1024, 768, false, (int?)null),
            "parameter" => (HorizonProtocol.PROTOCOL_PCOIP, HorizonDesktopLayout.MULTIMONITOR, "0,1", 3200, 1080, true, null),
            _ => (HorizonProtocol.PROTOCOL_RDP, HorizonDesktopLayout.CUSTOM, "1", 800, 600, false, 1),
        };
        Assert.Equal(expected, got);
    }

    /// <summary>
    /// Applications: protocol from the parameter, then the server's app setting, then the
    /// broker-wide preference, then the default; always multimonitor; hiding the client by
    /// policy first.
    /// </summary>
    [Fact]
    public void ApplicationProtocolComesFromParameterThenServerThenGlobalPreference()
    {
        var client = new TestClient();
        var server = client.SignIn();
        var sent = (HorizonEntitlement)TestClient.Engine(server).LookupEntitlement("app-editor");
        var app = server.LookupEntitlement("app-editor");
        client.Policies.HideClientAfterLaunchSession = false;

        server.RequestLaunch(app, null);
        // With nothing set, the app gets BLAST and is launched multimonitor.
        Assert.Equal((HorizonProtocol.PROTOCOL_BLAST, HorizonDesktopLayout.MULTIMONITOR), (sent.PreferredProtocol, sent.DesktopLayout));
        server.GlobalPreferredProtocol = RemoteProtocol.PCOIP;
        server.RequestLaunch(app, null);
        Assert.Equal(HorizonProtocol.PROTOCOL_PCOIP, sent.PreferredProtocol);
        ((ServerPreference)server.ServerPreference).AppPreferredProtocol = RemoteProtocol.BLAST;
        // The server's app protocol outranks the broker-wide PCOIP set above.
        server.RequestLaunch(app, null);
        Assert.Equal(HorizonProtocol.PROTOCOL_BLAST, sent.PreferredProtocol);
        server.RequestLaunch(app, new LaunchParameters { AppProtocol = RemoteProtocol.PCOIP, HideClientAfterLaunchSession = true });
        // The launch parameter outranks both of them.
        Assert.Equal(HorizonProtocol.PROTOCOL_PCOIP, sent.PreferredProtocol);
        // The policy's false wins over the parameter's true.
        Assert.False(server.HideClientAfterLaunchSession);
    }
}
