/*
 * Marker interface with no members; it only gives remote window objects a type.
 */
namespace EvteTo.Horizon.Client.Models.Contracts
{
    public interface IRemoteWindow
    {
    }
}
