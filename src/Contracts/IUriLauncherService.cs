/*
 * Launches a Uri; unescape defaults to true when omitted.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IUriLauncherService
    {
        void Launch(Uri uri, bool unescape = true);
    }
}
