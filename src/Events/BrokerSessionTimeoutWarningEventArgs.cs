using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class BrokerSessionTimeoutWarningEventArgs
    {
        public IServer Server { get; set; }

        /// <summary>
        /// Seconds until the broker session times out.
        /// </summary>
        public int WarningTime { get; set; }

        public string WarningMessage { get; set; }
    }
}
