/*
 * A single Proceed call returning bool; IServer.ProceedToConnection accepts one.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface ISecondaryConnection
    {
        bool Proceed();
    }
}
