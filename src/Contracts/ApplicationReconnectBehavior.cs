/*
 * The two choices for reopening applications on reconnect: open them automatically, or ask.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum ApplicationReconnectBehavior
    {
        AutoOpenApps,
        AskMe
    }
}
