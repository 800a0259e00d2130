/*
 * Two install modes: Install, and AddOnly.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum InstallFileFlag
    {
        Install,
        AddOnly
    }
}
