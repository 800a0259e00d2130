/*
 * Stands in for the client's window on the console by subscribing to the client's event
 * aggregator. Every handler is delivered on the UI thread. Status events become single lines on
 * the given writer. Certificate errors and authentication screens are answered without a prompt.
 * Disconnect requests are passed on to the server. The quit event invokes the callback the caller
 * supplies.
 */
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client
{
    /// <summary>
    /// What the client's window does, done from the command line: it answers the login screens
    /// from the launch parameters, carries out disconnect requests, prints one line per event of
    /// note and ends the loop when the client quits.
    /// </summary>
    public class ConsoleFrontEnd
    {
        private readonly IParametricPreference parameters;
        private readonly TextWriter output;

        /// <summary>
        /// output receives every printed line. quit runs when the client publishes ClientQuitEvent,
        /// and Program passes the loop's Quit so that event ends the loop.
        /// </summary>
        public ConsoleFrontEnd(IEventAggregator eventAggregator, IParametricPreference parameters, TextWriter output, Action quit)
        {
            this.parameters = parameters;
            this.output = output;

            eventAggregator.GetEvent<ServerConnectingEvent>().Subscribe(s => Print($"Connecting to {s.Uri}"), ThreadOption.UIThread);
            eventAggregator.GetEvent<ServerConnectedEvent>().Subscribe(s => Print($"Connected to {s.Uri}"), ThreadOption.UIThread);
            // There is no way to accept a certificate from the console, so every certificate error
            // is answered the same way.
            eventAggregator.GetEvent<ServerCertificateErrorEvent>().Subscribe(e =>
            {
                Print($"Certificate error for {e.Url}: {e.Error}; the connection is refused");
                e.Server.ProceedToConnection(null);
            }, ThreadOption.UIThread);
            eventAggregator.GetEvent<ServerConnetionFailedEvent>().Subscribe(e => Print($"Connection failed: {e.Error}"), ThreadOption.UIThread);
            eventAggregator.GetEvent<ServerAuthenticateEvent>().Subscribe(Answer, ThreadOption.UIThread);
            eventAggregator.GetEvent<ServerAuthenticationFailedEvent>().Subscribe(e => Print($"Authentication failed: {e.Error}"), ThreadOption.UIThread);
            eventAggregator.GetEvent<ServerLoggedInEvent>().Subscribe(s => Print($"Logged in to {s.Uri}"), ThreadOption.UIThread);
            eventAggregator.GetEvent<ClientVersionWarningEvent>().Subscribe(e => Print($"{e.Title}: {e.Warning}"), ThreadOption.UIThread);
            // Each entitlement prints as its name and its kind. The kind is desktop when IsDesktop
            // is set, otherwise application session when IsApplicationSession is set, otherwise
            // application. For example, a desktop Lab and an application Editor print as
            // "Entitlements: Lab (desktop), Editor (application)".
            eventAggregator.GetEvent<EntitlementLoadedEvent>().Subscribe(s => Print("Entitlements: " +
                string.Join(", ", s.GetEntitlements().Select(e => $"{e.Name} ({(e.IsDesktop ? "desktop" : e.IsApplicationSession ? "application session" : "application")})"))),
                ThreadOption.UIThread);
            eventAggregator.GetEvent<SessionLaunchingEvent>().Subscribe(e => Print($"Launching {e.Entitlement.Name}"), ThreadOption.UIThread);
            eventAggregator.GetEvent<SessionConnectedEvent>().Subscribe(s => Print($"Session {s.Name} connected"), ThreadOption.UIThread);
            eventAggregator.GetEvent<SessionDisconnectedEvent>().Subscribe(e => Print($"Session {e.Session.Name} disconnected"), ThreadOption.UIThread);
            eventAggregator.GetEvent<LaunchFailedEvent>().Subscribe(e => Print($"Launch failed: {e.ErrorMessage}"), ThreadOption.UIThread);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Subscribe(e => Print($"Error: {e.Message}"), ThreadOption.UIThread);
            eventAggregator.GetEvent<ServerGeneralWarningEvent>().Subscribe(e => Print($"Warning: {e.Message}"), ThreadOption.UIThread);
            eventAggregator.GetEvent<ServerLoggingOutEvent>().Subscribe(s => Print($"Logging out of {s.Uri}"), ThreadOption.UIThread);
            eventAggregator.GetEvent<ServerLoggedOutEvent>().Subscribe(s =>
            {
                // Startup publishes it without a server to show the initial, not-connected state.
                if (s != null)
                {
                    Print($"Logged out of {s.Uri}");
                }
            }, ThreadOption.UIThread);
            // A request without a server is dropped. Otherwise its SignOut flag is passed straight
            // to Disconnect.
            eventAggregator.GetEvent<ServerDisconnectRequestEvent>().Subscribe(e => e.Server?.Disconnect(e.SignOut), ThreadOption.UIThread);
            eventAggregator.GetEvent<ClientQuitEvent>().Subscribe(quit, ThreadOption.UIThread);
        }

        private void Answer(IAuthenticationScreen screen)
        {
            // Only two screens get an answer: the disclaimer is accepted, and a WindowsPassword
            // screen is submitted when the launch parameters hold a password. Any other screen,
            // and a password screen without a password, falls to the default case. That case
            // cancels the login and passes along the screen's re-authentication flag.
            switch (screen.Name)
            {
                case "Disclaimer":
                    Print("Disclaimer accepted");
                    screen.Server.ContinueAuthentication();
                    break;
                // A failed submission clears the password, so the repeated screen is cancelled below.
                case "WindowsPassword" when parameters?.Password != null:
                    Print($"Signing in as {parameters.UserName}");
                    // Submitting clears the launch parameters' secrets, so the server gets a copy.
                    screen.Server.SubmitWindowsPassword(parameters.UserName, parameters.Password.Copy(), parameters.DomainName);
                    break;
                default:
                    Print($"The {screen.Name} screen can't be answered from the command line; the login is cancelled");
                    screen.Server.CancelLogin(screen.IsReAuthentication);
                    break;
            }
        }

        private void Print(string line) => output.WriteLine(line);
    }
}
