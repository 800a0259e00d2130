/*
 * Session USB state from ISession.UsbSessionState; Unavailable is 0.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum UsbSessionState
    {
        Unavailable,
        Available
    }
}
