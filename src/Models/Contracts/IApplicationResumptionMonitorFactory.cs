/*
 * Builds an application resumption monitor for one server, enabled unless told otherwise.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.Contracts
{
    public interface IApplicationResumptionMonitorFactory
    {
        IApplicationResumptionMonitor Create(IServer server, bool isEnabled = true);
    }
}
