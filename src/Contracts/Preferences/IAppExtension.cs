/*
 * An extension with a Name and a separate DisplayName.
 */
namespace EvteTo.Horizon.Client.Contracts.Preferences
{
    public interface IAppExtension
    {
        string Name { get; }
        string DisplayName { get; }
    }
}
