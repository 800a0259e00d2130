/*
 * Describes one printer by name, with default and selected flags.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IPrinterDeviceInfo
    {
        string Name { get; }
        bool IsDefault { get; }
        bool IsSelected { get; }
    }
}
