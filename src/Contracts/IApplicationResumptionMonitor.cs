/*
 * Settable flags plus one query that decides whether to prompt about resuming applications. It is
 * disposable.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IApplicationResumptionMonitor : IDisposable
    {
        bool IsWaitingAppLaunched { get; set; }
        bool ShouldAutoOpenApps { get; set; }
        bool IsEnabled { get; set; }

        bool ShouldShowResumptionPrompt();
    }
}
