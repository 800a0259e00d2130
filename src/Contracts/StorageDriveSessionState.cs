namespace EvteTo.Horizon.Client.Contracts
{
    /// <summary>
    /// Session storage drive state from ISession; Unavailable is 0.
    /// </summary>
    public enum StorageDriveSessionState
    {
        Unavailable,
        Available
    }
}
