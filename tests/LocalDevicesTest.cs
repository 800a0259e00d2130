/*
 * Resolves the audio output, printer and RTAV services from the client container and checks them
 * against the engine returned by HorizonClient.Current. The device lists come from the engine, and
 * a preference set on a service is read back on the engine. The microphone preference also maps to
 * a microphone option and to the default and all-devices entries.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Models;
using EvteTo.Horizon.Client.SDK;
using Prism.Ioc;

namespace EvteTo.Horizon.Client.Tests
{
    public class LocalDevicesTest
    {
        /// <summary>
        /// The device services list the engine's audio outputs, printers, webcams and microphones, and hand the
        /// preferred devices and options to the engine.
        /// </summary>
        [Fact]
        public void DevicesAreListedAndPreferencesReachTheEngine()
        {
            var client = new TestClient();
            var audio = client.Container.Resolve<IAudioOutService>();
            var printers = client.Container.Resolve<IPrinterService>();
            var rtav = client.Container.Resolve<IRtavService>();
            var engine = HorizonClient.Current();

            // The second audio output in the engine's list.
            var headphones = audio.DeviceList[1];
            Assert.Equal(("{0.0.0.00000000}.{a1b2c3d4-0002}", "Headphones (USB Headset)"), (headphones.Guid, headphones.Description));
            audio.PreferredDeviceList = [headphones];
            audio.DeviceSelectOption = AudioOutDeviceSelectOption.Preferred;
            // Both the chosen list and the Preferred option land on the engine.
            Assert.Equal(headphones.Guid, Assert.Single(engine.AudioOutPreferredDeviceList).Guid);
            Assert.Equal([headphones], audio.PreferredDeviceList);
            Assert.Equal(HorizonAudioOutDeviceSelectOption.Preferred, engine.AudioOutDeviceSelectOption);

            Assert.Equal(["Office Laser", "Print to PDF"], printers.PrinterList.Select(p => p.Name));
            // Replacing the list with one entry leaves the engine holding that printer, selected.
            printers.PrinterList = [new PrinterDeviceInfo("Print to PDF", false, true)];
            var pdf = Assert.Single(engine.PrinterList);
            Assert.Equal(("Print to PDF", true), (pdf.Name, pdf.IsSelected));

            Assert.Equal(["cam-0001", "cam-0002"], rtav.WebcamList.Select(c => c.Id));
            rtav.PreferredWebcam = rtav.WebcamList[1];
            Assert.Equal("cam-0002", engine.RtavPreferredWebcam.Id);
            var headset = rtav.MicrophoneList[1];
            rtav.PreferredMicrophone = headset;
            // Choosing a specific microphone also sets the engine's option to Specific.
            Assert.Equal((headset.Id, HorizonRtavMicrophoneOption.Specific), (engine.RtavPreferredMicrophone.Id, engine.RtavMicrophoneOption));
            rtav.PreferredMicrophone = rtav.DefaultMicrophoneDevice;
            Assert.Same(rtav.DefaultMicrophoneDevice, rtav.PreferredMicrophone);
            // Clearing the choice clears the engine's microphone and reads back as the all-devices
            // entry.
            rtav.PreferredMicrophone = null;
            Assert.Null(engine.RtavPreferredMicrophone);
            Assert.Same(rtav.AllMicrophoneDevice, rtav.PreferredMicrophone);
        }
    }
}
