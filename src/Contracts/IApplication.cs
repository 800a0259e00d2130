using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Contracts
{
    /// <summary>
    /// The application-wide services the models rely on: policies, preferences, the interactive
    /// flags, the language, loggers and a way to run work on the UI thread. App implements it over
    /// the UI loop.
    /// </summary>
    public interface IApplication
    {
        IGroupPolicies Policies { get; }
        IPreference Preference { get; }
        bool NonInteractive { get; }
        bool Unattended { get; }
        string LanguageName { get; }

        ILogger GetLogger<T>();

        void RunOnUIThread(Action action, bool wait = true);

        void SetParametricLaunchedByAPI(bool launchedByAPI);
    }
}
