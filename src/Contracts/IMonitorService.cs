/*
 * Contract for monitor geometry addressed by integer index: a Rectangle spanning a list of monitor
 * indices, an index list returned by ValidateMonitors, and DesktopSize values for a single
 * monitor.
 */
using System.Drawing;

namespace EvteTo.Horizon.Client.Contracts
{
    public interface IMonitorService
    {
        /// <summary>
        /// The bounds spanning the given monitors.
        /// </summary>
        Rectangle CalcDisplaySize(IList<int> monitors);
        IList<int> ValidateMonitors(IList<int> monitors);
        DesktopSize GetWindowedDisplaySize(int monitorIndex, DesktopSize size);
        DesktopSize GetSmallDisplaySize(int monitorIndex);
        DesktopSize GetLargeDisplaySize(int monitorIndex);
        IMonitor AtOrPrimary(int monitorIndex);
    }
}
