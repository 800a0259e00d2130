/*
 * An action tied to a named entitlement that Execute carries out on a given server, returning a
 * bool.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IEntitlementAction
    {
        string Entitlement { get; }

        bool Execute(IServer server);
    }
}
