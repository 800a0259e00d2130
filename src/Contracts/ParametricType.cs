/*
 * Kinds of launch parameters; None is 0, the default value.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum ParametricType
    {
        None,
        SERVER_LAUNCH,
        ControllerAPIParameters,
        ShadowConnect
    }
}
