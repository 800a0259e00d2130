namespace EvteTo.Horizon.Client.Contracts
{
    /// <summary>
    /// Queues entitlement actions and exposes start, stop, process and cancel-all controls. It is
    /// disposable.
    /// </summary>
    public interface IEntitlementActionScheduler : IDisposable
    {
        void Start();
        void Stop();
        void Process();
        void CancelAll(bool isReAuthentication = false);
        void RequestAction(IEntitlementAction action);
    }
}
