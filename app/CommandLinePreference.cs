/*
 * Parses the command-line arguments once, in the constructor, into a launch-parameters object. It
 * reports only a server URL, credentials and an entitlement, and every other member is fixed.
 * ClearSensitiveInfo wipes the password and drops it. Whether a server URL was given decides the
 * parameter type.
 */
using System.Security;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client
{
    /// <summary>
    /// The launch parameters given on the command line as --name=value: the server URL, the
    /// credentials and the entitlement to launch. Every other member is unset.
    /// </summary>
    public class CommandLinePreference : IParametricPreference
    {
        public CommandLinePreference(IEnumerable<string> args)
        {
            foreach (var arg in args)
            {
                var separator = arg.IndexOf('=');
                // An argument must begin with two dashes and contain an equals sign. Anything else
                // is skipped without error, including a bare flag such as --help.
                if (!arg.StartsWith("--") || separator < 0)
                {
                    continue;
                }

                // The name is the text between the dashes and the first equals sign, and the value
                // is everything after it. Further equals signs stay in the value, so
                // --password=a=b gives the name password and the value a=b. Unknown names are
                // ignored, and a repeated name overwrites the earlier value.
                var value = arg[(separator + 1)..];
                switch (arg[2..separator])
                {
                    case "serverURL":
                        ServerURL = value;
                        break;
                    case "userName":
                        UserName = value;
                        break;
                    case "password":
                        // The characters are copied one by one into a new SecureString. An empty
                        // --password= still yields a non-null, empty password, and the console
                        // front end then submits it.
                        Password = new SecureString();
                        foreach (var c in value)
                        {
                            Password.AppendChar(c);
                        }
                        break;
                    case "domainName":
                        DomainName = value;
                        break;
                    case "entitlement":
                        Entitlement = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Only the server URL decides the type. Even an empty --serverURL= is non-null and counts
        /// as a server launch; without the argument the type is None.
        /// </summary>
        public ParametricType ParametricType => ServerURL == null ? ParametricType.None : ParametricType.SERVER_LAUNCH;

        public bool IsStartup => false;

        public string Error => null;

        public ExitCode? ExitCode => null;

        public bool Succeed => true;

        public string ServerURL { get; }

        public Uri EffectiveServerURL => null;

        public bool? Unattended => null;

        public bool? UnauthenticatedAccess => null;

        public bool? LoginAsCurrentUser => null;

        public bool? LaunchMinimized => null;

        public bool? NonInteractive => null;

        public bool? InstallShortcutsThenQuit => null;

        public bool? HideClientAfterLaunchSession => null;

        public string Entitlement { get; }

        public RemoteProtocol? AppProtocol => null;

        public RemoteProtocol? DesktopProtocol => null;

        public DesktopLayout? DesktopLayout => null;

        public DesktopSize? DesktopSize => null;

        public IList<int> Monitors => null;

        public ApplicationReconnectBehavior? AppReconnectBehavior => null;

        public string IDPUrl => null;

        public string SPID => null;

        public string TitanVersion => null;

        public string TitanBroker => null;

        public string DisplayName => null;

        public SecureString Ota => null;

        public SecureString SAMLart => null;

        public string UnauthenticatedAccessAccount => null;

        public string UserName { get; }

        public SecureString Password { get; private set; }

        public string DomainName { get; }

        public string HorizonId => null;

        public string Mid => null;

        public string UsernameHint => null;

        public SecureString SmartCardPIN => null;

        public bool? SingleAutoConnect => null;

        public bool? AutoConnectUsbOnStartup => null;

        public bool? AutoConnectUsbOnInsert => null;

        public string Url => null;

        public string TokenUserName => null;

        public IList<string> FilePaths => null;

        public string AppCmdLine => null;

        public string SessionGUID => null;

        public string Ticket => null;

        public bool IsShadowSession => false;

        public SecureString RefreshToken => null;

        public bool? NoEvteToAddins => null;

        /// <summary>
        /// Clear empties the string and the null drops it, so afterwards Password reads as null.
        /// The null-conditional call lets a second call pass without error.
        /// </summary>
        public void ClearSensitiveInfo()
        {
            Password?.Clear();
            Password = null;
        }
    }
}
