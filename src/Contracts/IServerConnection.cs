/*
 * Settable connection details for a server: addresses as Uri, and user, domain and account names
 * as plain strings; IServer exposes one through ServerConnection.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IServerConnection
    {
        bool IsFromURI { get; set; }
        Uri ServerAddress { get; set; }
        Uri EffectiveAddress { get; set; }
        string Mid { get; set; }
        string UserName { get; set; }
        string DomainName { get; set; }
        string HorizonId { get; set; }
        bool Unattended { get; set; }
        string UnauthenticatedAccessAccount { get; set; }
        string RsaUserName { get; set; }
    }
}
