/*
 * Exposes one monitor's screen area as a System.Drawing Rectangle.
 */
using System.Drawing;

namespace EvteTo.Horizon.Client.Contracts
{
    public interface IMonitor
    {
        Rectangle Bounds { get; }
    }
}
