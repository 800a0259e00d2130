namespace EvteTo.Horizon.Client.Contracts
{
    /// <summary>
    /// Per-drive state from IStorageDrive.State; Disconnected is 0.
    /// </summary>
    public enum StorageDriveState
    {
        Disconnected,
        Connected
    }
}
