/*
 * Bundles a server, an entitlement action and launch parameters; Invoke runs the action and
 * returns a bool.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IServerAction
    {
        IServer Server { get; }
        IEntitlementAction EntitlementAction { get; }
        IParametricPreference ParametricPreference { get; }

        bool Invoke();
    }
}
