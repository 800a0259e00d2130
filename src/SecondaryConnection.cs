using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    /// <summary>
    /// The engine's pending connection after a certificate error; proceeding accepts the certificate.
    /// </summary>
    public class SecondaryConnection : ISecondaryConnection
    {
        private readonly IHorizonSecondaryConnection connection;

        public SecondaryConnection(IHorizonSecondaryConnection connection)
        {
            this.connection = connection;
        }

        // A missing engine connection cannot proceed.
        public bool Proceed() => connection?.Proceed() == true;
    }
}
