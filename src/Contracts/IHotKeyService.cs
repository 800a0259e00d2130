/*
 * Registers the desktop hot keys for one given session.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IHotKeyService
    {
        void RegisterDesktopHotKeys(ISession session);
    }
}
