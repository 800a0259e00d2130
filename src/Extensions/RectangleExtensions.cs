/*
 * Converts a System.Drawing rectangle to a DesktopSize from its width and height; X and Y are
 * dropped.
 */
using System.Drawing;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Extensions
{
    public static class RectangleExtensions
    {
        public static DesktopSize ToDesktopSize(this Rectangle bounds) => new DesktopSize(bounds.Width, bounds.Height);
    }
}
