/*
 * Layout choices for a remote desktop, from multiple monitors to a custom size.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum DesktopLayout
    {
        MULTIMONITOR,
        FULLSCREEN,
        WINDOW_SMALL,
        WINDOW_LARGE,
        CUSTOM
    }
}
