/*
 * A marker interface with no members. AuthenticationEndpoint adds the server it belongs to.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IAuthenticationEndpoint
    {
    }
}
