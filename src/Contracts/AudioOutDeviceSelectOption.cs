/*
 * Which audio output devices are chosen: the default one, all of them, or the preferred ones.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum AudioOutDeviceSelectOption
    {
        Default,
        All,
        Preferred
    }
}
