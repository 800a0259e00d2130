using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    /// <summary>
    /// An application running in a session. Nothing reads its details yet, so none are kept.
    /// </summary>
    public class RunningApplication : IRunningApplication
    {
        public RunningApplication(IHorizonRunningApplication application)
        {
        }
    }
}
