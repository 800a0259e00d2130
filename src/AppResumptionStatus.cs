namespace EvteTo.Horizon.Client.Models
{
    /// <summary>
    /// States of the application resumption monitor.
    /// </summary>
    public enum AppResumptionStatus
    {
        Init,
        WaitLaunchItems
    }
}
