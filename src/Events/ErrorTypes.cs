namespace EvteTo.Horizon.Client.Events
{
    /// <summary>
    /// What a ServerGeneralErrorEvent or ServerGeneralWarningEvent reports.
    /// </summary>
    public enum ErrorTypes
    {
        General,
        NotEntitled,
        Configuration,
        NotAuthenticated,
        Tunnel,
        KillSession
    }
}
