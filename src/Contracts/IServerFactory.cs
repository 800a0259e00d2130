/*
 * Creates an IServer from either a Uri or a name string.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IServerFactory
    {
        IServer Create(Uri uri);
        IServer Create(string name);
    }
}
