/*
 * Adapts the UI loop, the logger factory, the policies, the preference and the launch parameters
 * to the IApplication contract that the client models use. The interactive flags are read from the
 * launch parameters. The language name comes from the current UI culture. RunOnUIThread hands work
 * to the loop, and blocks only when asked to and not already on the loop thread.
 */
using System.Globalization;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client
{
    public class App : IApplication
    {
        private readonly UiLoop loop;
        private readonly ILoggerFactory loggerFactory;
        private readonly IParametricPreference parameters;

        public App(UiLoop loop, ILoggerFactory loggerFactory, IGroupPolicies policies, IPreference preference,
            IParametricPreference parameters)
        {
            this.loop = loop;
            this.loggerFactory = loggerFactory;
            this.parameters = parameters;
            Policies = policies;
            Preference = preference;
        }

        public IGroupPolicies Policies { get; }

        public IPreference Preference { get; }

        /// <summary>
        /// A null parameters object and an unset (null) flag both count as false. The same holds
        /// for Unattended below.
        /// </summary>
        public bool NonInteractive => parameters?.NonInteractive == true;

        public bool Unattended => parameters?.Unattended == true;

        public string LanguageName => CultureInfo.CurrentUICulture.Name;

        public bool LaunchedByAPI { get; private set; }

        public ILogger GetLogger<T>() => loggerFactory.CreateLogger<T>();

        /// <summary>
        /// Always queued on the loop; off the loop thread, wait blocks until the action has run.
        /// </summary>
        public void RunOnUIThread(Action action, bool wait = true)
        {
            // A waiting call from another thread blocks in Send until the loop has run the action.
            // On the loop thread, or when wait is false, the action is queued behind earlier work
            // and this call returns at once.
            if (wait && !loop.IsLoopThread)
            {
                loop.Send(_ => action(), null);
            }
            else
            {
                loop.Post(_ => action(), null);
            }
        }

        public void SetParametricLaunchedByAPI(bool launchedByAPI) => LaunchedByAPI = launchedByAPI;
    }
}
