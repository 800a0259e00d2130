using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Tests;

public class AuthStatusTest
{
    /// <summary>
    /// One status request runs at a time (a second is dropped); while it runs other work is
    /// held, and when it is done the held launch goes on. Before sign-in requests are ignored.
    /// </summary>
    [Fact]
    public void StatusRequestRunsAloneAndResubmitsHeldWorkWhenDone()
    {
        var client = new TestClient();
        var done = client.Capture<GetAuthStatusDoneEvent, IServer>();
        client.BrokerData.AuthSteps.Remove(HorizonAuthType.Disclaimer);
        var server = client.Connect();
        server.RequestEntitlementAction(new GetAuthStatusRequest());
        server.SubmitWindowsPassword("alice", TestClient.Secure("Secret1!"), "CORP");
        client.Pump();
        Assert.Empty(done);

        server.RequestEntitlementAction(new GetAuthStatusRequest());
        server.RequestEntitlementAction(new GetAuthStatusRequest());
        server.RequestEntitlementAction(new EntitlementLaunchRequest(client.ServerService) { Entitlement = "desktop-eng" });
        server.ProcessEntitlementRequest();
        server.ProcessEntitlementRequest();
        Assert.False(server.HasPendingLaunch);

        client.Pump();
        Assert.Single(done);
        Assert.Equal("desktop-eng", server.Sessions.Single().Id);
    }

    /// <summary>After a reconnect a finished status request still resubmits the queued work once.</summary>
    [Fact]
    public void DoneResubmitsOnceAfterReconnect()
    {
        var client = new TestClient();
        var server = client.SignIn();
        server.Disconnect();
        client.Pump();
        client.SignIn();
        var resubmits = client.Capture<EntitlementRequestEvent, IServer>();

        server.RequestEntitlementAction(new GetAuthStatusRequest());
        server.ProcessEntitlementRequest();
        client.Pump();

        Assert.Single(resubmits);
    }
}
