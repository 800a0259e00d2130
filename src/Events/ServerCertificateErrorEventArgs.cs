using System.Security.Cryptography.X509Certificates;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class ServerCertificateErrorEventArgs
    {
        public IServer Server { get; set; }

        public string Url { get; set; }

        public PeerCertificateErrorCode PeerCertificateErrorCode { get; set; }

        public string Error { get; set; }

        public X509Certificate2Collection Certificates { get; set; }

        /// <summary>
        /// Handed back to IServer.ProceedToConnection to go on with the connection or drop it.
        /// </summary>
        public ISecondaryConnection SecondaryConnection { get; set; }
    }
}
