/*
 * Tests a launched desktop session's device and redirection settings. A helper signs in, launches
 * one desktop and returns the client, the client-side session and the engine's record of that
 * session. USB devices and drives are connected and disconnected through the session, and their
 * events fire only after a pump. The settings set on the session are then read back from the
 * engine record. A second test shows that handlers removed from device events are not called.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Tests;

public class SessionDevicesTest
{
    /// <summary>
    /// Returns the client-side session together with the engine's record of it, so tests can check
    /// what the session passed down.
    /// </summary>
    private static (TestClient, ISession, SDK.HorizonSession) LaunchDesktop(bool disableSharing = false)
    {
        var client = new TestClient();
        client.Policies.DisableSharing = disableSharing;
        var server = client.SignIn();
        server.RequestLaunch(server.LookupEntitlement("desktop-eng"), null);
        client.Pump();
        return (client, server.Sessions.Single(), TestClient.Engine(server).Sessions.Single());
    }

    /// <summary>
    /// A session lists this machine's USB devices and drives, connects and disconnects them
    /// with events, and passes auto-connect lists, IME, WebRTC and geolocation to the engine;
    /// with sharing disabled no folder redirection is sent.
    /// </summary>
    [Fact]
    public void DevicesAreListedConnectedAndSessionSettingsReachTheEngine()
    {
        var (client, session, sent) = LaunchDesktop(disableSharing: true);
        var seen = new List<string>();
        var usb = session.EnumerateUsbDevices();
        var drives = session.EnumerateStorageDrives();
        Assert.Equal(["USB Flash Drive", "Fingerprint Reader"], usb.Select(d => d.Name));
        Assert.Equal(["C:", "D:"], drives.Select(d => d.Name));
        usb[0].Connected += (s, _) => seen.Add("+" + ((IUsbDevice)s).Name);
        usb[0].Disconnected += (s, _) => seen.Add("-" + ((IUsbDevice)s).Name);
        drives[1].Connected += (s, _) => seen.Add("+" + ((IStorageDrive)s).Name);
        drives[1].Disconnected += (s, _) => seen.Add("-" + ((IStorageDrive)s).Name);

        // Connect and Disconnect return true at once, but the events are raised only when the
        // client is pumped.
        Assert.True(usb[0].Connect());
        Assert.True(drives[1].Connect());
        client.Pump();
        Assert.Equal((UsbDeviceState.Connected, StorageDriveState.Connected), (usb[0].State, drives[1].State));
        Assert.True(usb[0].Disconnect());
        Assert.True(drives[1].Disconnect());
        client.Pump();
        // The order shows that each connect pair's events come before the disconnect pair's
        // events.
        Assert.Equal(["+USB Flash Drive", "+D:", "-USB Flash Drive", "-D:"], seen);

        session.AutoConnectUsbOnInsert = true;
        // The vendor/product pair is passed through unchanged to the engine record, as the next
        // assertions show.
        session.SetAutoConnectUsbDevicesOnInsert([Tuple.Create(2385, 5734)]);
        session.SetLocalIMEEnable(true);
        session.SetEnableWebRTCRedirection(true);
        session.SetGeolocationRedirectionEnabled(true);
        Assert.True(sent.AutoConnectUsbOnInsert);
        Assert.Equal([Tuple.Create(2385, 5734)], sent.AutoConnectUsbDevicesOnInsert);
        Assert.True(sent.LocalIMEEnabled && sent.WebRTCRedirectionEnabled && sent.GeolocationRedirectionEnabled);

        // With sharing disabled by policy the call returns false, and no folder redirection
        // reaches the engine.
        Assert.False(session.ApplyFolderRedirectionSetting(true, ["/tmp"]));
        Assert.Null(sent.FolderRedirection);
    }

    /// <summary>
    /// A handler removed from a device's event is no longer called, also when it was added twice
    /// and removed twice.
    /// </summary>
    [Fact]
    public void RemovedDeviceHandlersAreNotCalled()
    {
        var (client, session, _) = LaunchDesktop();
        var calls = 0;
        // The same delegate instance is used for every add and remove, because event removal
        // matches on that instance.
        EventHandler handler = (_, _) => calls++;
        var usb = session.EnumerateUsbDevices()[0];
        var drive = session.EnumerateStorageDrives()[0];
        usb.Connected += handler;
        usb.Connected -= handler;
        drive.Connected += handler;
        drive.Connected -= handler;
        usb.Disconnected += handler;
        // Adding twice and removing twice leaves no subscription; a single removal would leave one
        // call in place.
        usb.Disconnected += handler;
        usb.Disconnected -= handler;
        usb.Disconnected -= handler;
        drive.Disconnected += handler;
        drive.Disconnected += handler;
        drive.Disconnected -= handler;
        drive.Disconnected -= handler;

        usb.Connect();
        drive.Connect();
        client.Pump();
        usb.Disconnect();
        drive.Disconnect();
        client.Pump();

        Assert.Equal(0, calls);
    }
}
