/*
 * Toggle keys as powers of two that combine; CapsLock | ScrollLock is 5.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    [Flags]
    public enum ToggleKey
    {
        None = 0,
        CapsLock = 1,
        NumLock = 2,
        ScrollLock = 4
    }
}
