// Stand-in for the Windows desktop's monitors: they come from the stand-in data, not from a display.
using System.Drawing;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Desktop
{
    public class MonitorService : IMonitorService
    {
        private static readonly Size SmallWindow = new Size(1024, 768);
        private static readonly Size LargeWindow = new Size(1600, 1200);

        private static IList<Monitor> Monitors =>
            StandIn.Data.Monitors.Select(m => new Monitor(m.Index, new Rectangle(m.X, m.Y, m.Width, m.Height), m.Primary)).ToList();

        /// <summary>
        /// Unknown indexes are dropped; when none is left, the primary monitor is used.
        /// </summary>
        public IList<int> ValidateMonitors(IList<int> monitors)
        {
            var known = Monitors.Select(m => m.Index).ToList();
            var valid = (monitors ?? []).Where(known.Contains).Distinct().ToList();
            return valid.Count > 0 ? valid : [Primary.Index];
        }

        public Rectangle CalcDisplaySize(IList<int> monitors)
        {
            var indexes = ValidateMonitors(monitors);
            return Monitors.Where(m => indexes.Contains(m.Index)).Select(m => m.Bounds).Aggregate(Rectangle.Union);
        }

        public DesktopSize GetWindowedDisplaySize(int monitorIndex, DesktopSize size) =>
            Fit(monitorIndex, new Size(size.Width, size.Height));

        public DesktopSize GetSmallDisplaySize(int monitorIndex) => Fit(monitorIndex, SmallWindow);

        public DesktopSize GetLargeDisplaySize(int monitorIndex) => Fit(monitorIndex, LargeWindow);

        public IMonitor AtOrPrimary(int monitorIndex) => Monitors.FirstOrDefault(m => m.Index == monitorIndex) ?? Primary;

        private static Monitor Primary => Monitors.FirstOrDefault(m => m.IsPrimary) ?? Monitors.First();

        private DesktopSize Fit(int monitorIndex, Size size)
        {
            var bounds = AtOrPrimary(monitorIndex).Bounds;
            return new DesktopSize(Math.Min(size.Width, bounds.Width), Math.Min(size.Height, bounds.Height));
        }

        private sealed record Monitor(int Index, Rectangle Bounds, bool IsPrimary) : IMonitor;
    }
}
