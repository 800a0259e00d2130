using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;

namespace EvteTo.Horizon.Client.Models;

/// <summary>
/// Object that represent a usb device.
/// </summary>
public class UsbDevice : IUsbDevice, IDisposable
{
    #region Fields

    /// <summary>
    /// The SDK IHorizonUsbDevice to which this UsbDevice will interact.
    /// </summary>
    private IHorizonUsbDevice usbDevice;

    /// <summary>
    /// Guards Dispose so the SDK device is disposed at most once.
    /// </summary>
    private bool disposed;

    /// <summary>
    /// The wrappers attached to the SDK events, one for each add, so that remove can detach them.
    /// </summary>
    private readonly List<(EventHandler Handler, Action<IHorizonUsbDevice> Wrapper)> connectedWrappers = [];
    private readonly List<(EventHandler Handler, Action<IHorizonUsbDevice> Wrapper)> disconnectedWrappers = [];

    #endregion Fields

    #region Events

    /// <summary>
    /// Called when a USB device is connected.
    /// </summary>
    public event EventHandler Connected
    {
        add
        {
            // Wraps the subscriber so it receives this UsbDevice as sender and null event args.
            Action<IHorizonUsbDevice> wrapper = (usb) => { value.Invoke(this, null); };
            connectedWrappers.Add((value, wrapper));
            usbDevice.Connected.Handler += wrapper;
        }

        remove
        {
            // Removes the last wrapper that add attached for this subscriber.
            var added = connectedWrappers.FindLast(w => w.Handler == value);
            connectedWrappers.Remove(added);
            usbDevice.Connected.Handler -= added.Wrapper;
        }
    }

    /// <summary>
    /// Called when a USB device is disconnected.
    /// </summary>
    public event EventHandler Disconnected
    {
        add
        {
            // Same wrapping as Connected: sender is this UsbDevice and args are null.
            Action<IHorizonUsbDevice> wrapper = (usb) => { value.Invoke(this, null); };
            disconnectedWrappers.Add((value, wrapper));
            usbDevice.Disconnected.Handler += wrapper;
        }

        remove
        {
            var added = disconnectedWrappers.FindLast(w => w.Handler == value);
            disconnectedWrappers.Remove(added);
            usbDevice.Disconnected.Handler -= added.Wrapper;
        }
    }

    #endregion Events

    #region Public Properties

    /// <inheritdoc/>
    public string Name => usbDevice.Name;

    /// <inheritdoc/>
    public int Vid => usbDevice.Vid;

    /// <inheritdoc/>
    public int Pid => usbDevice.Pid;

    /// <inheritdoc/>
    public long Id => usbDevice.Id;

    /// <inheritdoc/>
    public UsbDeviceState State => usbDevice.State.ToUsbDeviceState();

    /// <inheritdoc/>
    public UsbDevice(IHorizonUsbDevice usbDevice)
    {
        // Every member forwards to this SDK object, so it must not be null.
        this.usbDevice = usbDevice;
    }

    /// <summary>
    /// Connect.
    /// </summary>
    /// <returns></returns>
    public bool Connect()
    {
        // Returns the SDK result; the Connected event reports the outcome.
        return usbDevice.Connect();
    }

    /// <summary>
    /// Disconnect.
    /// </summary>
    /// <returns></returns>
    public bool Disconnect()
    {
        return usbDevice.Disconnect();
    }

    /// <summary>
    /// Releases all resource used by the <see cref="UsbDevice"/> object.
    /// </summary>
    /// <remarks>Call <see cref="Dispose"/> when you are finished using the <see cref="UsbDevice"/>. The
    /// <see cref="Dispose"/> method leaves the <see cref="UsbDevice"/> in an unusable state. After calling
    /// <see cref="Dispose"/>, you must release all references to the <see cref="UsbDevice"/> so the garbage
    /// collector can reclaim the memory that the <see cref="UsbDevice"/> was occupying.</remarks>
    public void Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// Dispose the object.
    /// </summary>
    /// <param name="disposing">Should dispose or not.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            (usbDevice as IDisposable)?.Dispose();
        }

        disposed = true;
    }

    #endregion Public Methods
}
