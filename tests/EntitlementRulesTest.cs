/*
 * Checks two entitlement rules. A protocol setter swaps a protocol the entitlement does not
 * support for its first supported one. The multi-launch flags follow the broker's session mode.
 * Broker data is changed before sign-in so the loaded entitlements carry it.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Preferences;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Tests;

/// <summary>Entitlement: protocol fallback and the multi-launch modes.</summary>
public class EntitlementRulesTest
{
    [Fact]
    public void UnsupportedProtocolFallsBackToTheFirstSupported()
    {
        var server = new TestClient().SignIn();
        var app = server.LookupEntitlement("app-editor");
        var made = server.RequireEntitlement("cloud-1", "Cloud Desktop", EntitlementType.Desktop);

        app.Protocol = RemoteProtocol.RDP;
        // The editor app does not take RDP, so the setter stores BLAST instead.
        Assert.Equal(RemoteProtocol.BLAST, app.Protocol);
        app.Protocol = RemoteProtocol.PCOIP;
        Assert.Equal(RemoteProtocol.PCOIP, app.Protocol);
        made.Protocol = RemoteProtocol.RDP;
        // The entitlement made by RequireEntitlement accepts RDP as given.
        Assert.Equal(RemoteProtocol.RDP, made.Protocol);
    }

    /// <summary>
    /// Only applications multi-launch; Enforced forces it on, Enabled and Disabled let the user
    /// choose (a saved choice then applies at launch), None forbids it.
    /// </summary>
    [Theory]
    [InlineData(HorizonAppMultiSessionMode.Enforced, true, false, true)]
    [InlineData(HorizonAppMultiSessionMode.Enabled, false, true, true)]
    [InlineData(HorizonAppMultiSessionMode.None, false, false, false)]
    public void MultiLaunchFollowsTheMode(HorizonAppMultiSessionMode mode, bool enforced, bool changeAllowed, bool can)
    {
        var client = new TestClient();
        client.BrokerData.Entitlements.ForEach(e => e.MultiSessionMode = mode);
        var server = client.SignIn();
        var app = server.LookupEntitlement("app-editor");
        var desktop = server.LookupEntitlement("desktop-eng");
        ((SessionPreference)server.ServerPreference.GetFarm("farm-apps")).MultiSessionEnabled["app-editor"] = false;

        // The saved false choice is applied at launch: under Enabled, IsMultiLaunchMode then reads
        // false, while under Enforced it stays true.
        server.RequestLaunch(app, null);

        Assert.Equal((enforced, changeAllowed, can), (app.IsMultiLaunchEnforcedOn, app.MultiLaunchChangeAllowed, app.CanMultiLaunch));
        // Although the mode is set on every broker entitlement, the desktop gets none of the
        // flags.
        Assert.False(desktop.IsMultiLaunchEnforcedOn || desktop.MultiLaunchChangeAllowed || desktop.CanMultiLaunch);
        Assert.Equal(enforced, app.IsMultiLaunchMode);
    }
}
