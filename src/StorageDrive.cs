using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;

namespace EvteTo.Horizon.Client.Models;

/// <summary>
/// Object that represent a storage drive.
/// </summary>
public class StorageDrive : IStorageDrive, IDisposable
{
    #region Fields

    /// <summary>
    /// The SDK IHorizonStorageDrive to which this StorageDrive will interact.
    /// </summary>
    private IHorizonStorageDrive storageDrive;

    /// <summary>
    /// Guards Dispose so the SDK drive is disposed at most once.
    /// </summary>
    private bool disposed;

    /// <summary>
    /// The wrappers attached to the SDK events, one for each add, so that remove can detach them.
    /// </summary>
    private readonly List<(EventHandler Handler, Action<IHorizonStorageDrive> Wrapper)> connectedWrappers = [];
    private readonly List<(EventHandler Handler, Action<IHorizonStorageDrive> Wrapper)> disconnectedWrappers = [];

    #endregion Fields

    #region Events

    /// <summary>
    /// Called when a drive is connected.
    /// </summary>
    public event EventHandler Connected
    {
        add
        {
            // Wraps the subscriber so it receives this StorageDrive as sender and null event args.
            Action<IHorizonStorageDrive> wrapper = (storageDrive) => { value.Invoke(this, null); };
            connectedWrappers.Add((value, wrapper));
            storageDrive.Connected.Handler += wrapper;
        }

        remove
        {
            // Removes the last wrapper that add attached for this subscriber.
            var added = connectedWrappers.FindLast(w => w.Handler == value);
            connectedWrappers.Remove(added);
            storageDrive.Connected.Handler -= added.Wrapper;
        }
    }

    /// <summary>
    /// Called when a drive is disconnected.
    /// </summary>
    public event EventHandler Disconnected
    {
        add
        {
            // Same wrapping as Connected: sender is this StorageDrive and args are null.
            Action<IHorizonStorageDrive> wrapper = (storageDrive) => { value.Invoke(this, null); };
            disconnectedWrappers.Add((value, wrapper));
            storageDrive.Disconnected.Handler += wrapper;
        }

        remove
        {
            var added = disconnectedWrappers.FindLast(w => w.Handler == value);
            disconnectedWrappers.Remove(added);
            storageDrive.Disconnected.Handler -= added.Wrapper;
        }
    }

    #endregion Events

    #region Public Properties

    /// <inheritdoc/>
    public string Name => storageDrive.Name;

    /// <inheritdoc/>
    public string Description => storageDrive.Description;

    /// <inheritdoc/>
    public StorageDriveState State => storageDrive.State.ToStorageDriveState();

    /// <inheritdoc/>
    public StorageDrive(IHorizonStorageDrive storageDrive)
    {
        // Every member forwards to this SDK object, so it must not be null.
        this.storageDrive = storageDrive;
    }

    /// <summary>
    /// Connect.
    /// </summary>
    /// <returns></returns>
    public bool Connect()
    {
        // Returns the SDK result; the Connected event reports the outcome.
        return storageDrive.Connect();
    }

    /// <summary>
    /// Disconnect.
    /// </summary>
    /// <returns></returns>
    public bool Disconnect()
    {
        return storageDrive.Disconnect();
    }

    /// <summary>
    /// Releases all resource used by the <see cref="StorageDrive"/> object.
    /// </summary>
    /// <remarks>Call <see cref="Dispose"/> when you are finished using the <see cref="StorageDrive"/>. The
    /// <see cref="Dispose"/> method leaves the <see cref="StorageDrive"/> in an unusable state. After calling
    /// <see cref="Dispose"/>, you must release all references to the <see cref="StorageDrive"/> so the garbage
    /// collector can reclaim the memory that the <see cref="StorageDrive"/> was occupying.</remarks>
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
            (storageDrive as IDisposable)?.Dispose();
        }

        disposed = true;
    }

    #endregion Public Properties
}
