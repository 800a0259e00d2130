/*
 * Follows one client through sign-in, a refresh, a disconnect and a second sign-in. It checks the
 * order of the three entitlement events, the client-version warning given once per connection,
 * lookups by id and by name, and the favourite, auto-connect, protocol and view choices kept on
 * the server. Subscribing on the publisher thread records events in the order they are published.
 */
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Tests;

public class EntitlementsTest
{
    /// <summary>
    /// Loading announces the entitlements (loaded, post-loaded, request), warns of the client
    /// version once per connection, finds them by id or name, and keeps the user's choices.
    /// </summary>
    [Fact]
    public void LoadedEntitlementsAreAnnouncedFoundAndKeepTheUsersChoices()
    {
        var client = new TestClient();
        client.BrokerData.ClientVersionWarning = "Please update the client.";
        var order = new List<string>();
        client.Aggregator.GetEvent<EntitlementLoadedEvent>().Subscribe(_ => order.Add("loaded"), ThreadOption.PublisherThread);
        client.Aggregator.GetEvent<EntitlementPostLoadedEvent>().Subscribe(_ => order.Add("post"), ThreadOption.PublisherThread);
        client.Aggregator.GetEvent<EntitlementRequestEvent>().Subscribe(_ => order.Add("request"), ThreadOption.PublisherThread);
        var warnings = client.Capture<ClientVersionWarningEvent, ClientVersionWarningEventArgs>();

        var server = client.SignIn();
        server.RefreshLaunchItemList();
        client.Pump();

        // Sign-in and the refresh each publish loaded, post-loaded and request, in that order.
        Assert.Equal(["loaded", "post", "request", "loaded", "post", "request"], order);
        // Only one warning, although entitlements were loaded twice on the same connection.
        Assert.Equal("Please update the client.", Assert.Single(warnings).Warning);
        Assert.Equal(["desktop-eng", "app-editor", "appsession-farm-apps"], server.GetEntitlements().Select(e => e.Id));
        // Lookup by name ignores case: the lower-case name finds the desktop.
        Assert.Equal("desktop-eng", server.LookupEntitlement("engineering desktop").Id);
        Assert.Equal("Text Editor", server.LookupEntitlement("app-editor").Name);
        Assert.Null(server.LookupEntitlement("Unknown"));
        // RequireEntitlement creates an entitlement the broker never listed, marked as coming from
        // Titan.
        var made = server.RequireEntitlement("cloud-1", "Cloud Desktop", EntitlementType.Desktop);
        Assert.Equal(("Cloud Desktop", true, EntitlementSource.Titan), (made.Name, made.IsDesktop, made.Source));

        Assert.Null(server.GlobalPreferredProtocol);
        var desktop = server.LookupEntitlement("desktop-eng");
        desktop.IsFavorite = true;
        desktop.IsAutoConnect = true;
        server.GlobalPreferredProtocol = RemoteProtocol.PCOIP;
        server.LastUsedViewType = "list";
        Assert.Equal(["desktop-eng"], server.GetFavoriteList());
        Assert.True(server.LookupEntitlement("desktop-eng").IsAutoConnect);
        Assert.Equal(RemoteProtocol.PCOIP, server.GlobalPreferredProtocol);
        Assert.Equal("list", server.LastUsedViewType);

        // A new connection warns again.
        server.Disconnect();
        client.Pump();
        client.SignIn();
        // The reconnect counts as a new connection, so the warning is published a second time.
        Assert.Equal(2, warnings.Count);
    }
}
