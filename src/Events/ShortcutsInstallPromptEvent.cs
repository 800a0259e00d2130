using Prism.Events;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    /// <summary>
    /// Asks the UI whether to install the server's shortcuts; the answer goes to
    /// <see cref="IServer.UserConfirmedShortcutsInstall"/>.
    /// </summary>
    public class ShortcutsInstallPromptEvent : PubSubEvent<IServer>
    {
    }
}
