/*
 * Supplies a preference set of type ControllerAPIParameters in which most members are fixed.
 * Strings, lists and most nullable flags read null, IsStartup and IsShadowSession are false, and
 * Succeed is true with no error or exit code. Only a few members hold values: the protocols,
 * desktop layout, HideClientAfterLaunchSession, SAMLart and the two USB auto-connect flags are
 * publicly settable, while DesktopSize, Password and SmartCardPIN can be set only inside the
 * class. ClearSensitiveInfo wipes the credential values.
 */
using System;
using System.Collections.Generic;
using System.Security;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models
{
    class ControllerApiPreference : IParametricPreference
    {
        public ParametricType ParametricType => ParametricType.ControllerAPIParameters;

        public bool IsStartup => false;

        public string Error => null;

        public ExitCode? ExitCode => null;

        /// <summary>
        /// Reports success unconditionally, in line with Error and ExitCode always being null.
        /// </summary>
        public bool Succeed => true;

        public string ServerURL => null;

        public Uri EffectiveServerURL => null;

        public bool? Unattended => null;

        public bool? UnauthenticatedAccess => null;

        public bool? LoginAsCurrentUser => null;

        public bool? LaunchMinimized => null;

        public bool? NonInteractive => null;

        public bool? InstallShortcutsThenQuit => null;

        public bool? HideClientAfterLaunchSession { get; set; }

        public string Entitlement { get; }

        public RemoteProtocol? AppProtocol { get; set; }

        public RemoteProtocol? DesktopProtocol { get; set; }

        public DesktopLayout? DesktopLayout { get; set; }

        public DesktopSize? DesktopSize { get; private set; }

        public IList<int> Monitors => null;

        public ApplicationReconnectBehavior? AppReconnectBehavior => null;

        public string IDPUrl => null;

        public string SPID => null;

        public string TitanVersion => null;

        public string TitanBroker => null;

        public string DisplayName => null;

        public SecureString Ota => null;

        public SecureString SAMLart { get; set; }

        public string UnauthenticatedAccessAccount => null;

        public string UserName => null;

        public SecureString Password { get; private set; }

        public string DomainName => null;

        public string HorizonId => null;

        public string Mid => null;

        public string UsernameHint => null;

        public SecureString SmartCardPIN { get; private set; }

        public bool? SingleAutoConnect => null;

        public bool? AutoConnectUsbOnStartup { get; set; }
        public bool? AutoConnectUsbOnInsert { get; set; }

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
        /// Each SecureString is cleared before its reference is dropped, so its contents are wiped
        /// and not merely released. The null-conditional calls make a second call, or a value that
        /// was never set, a no-op.
        /// </summary>
        public void ClearSensitiveInfo()
        {
            SAMLart?.Clear();
            SAMLart = null;
            Password?.Clear();
            // Password and SmartCardPIN are assigned inside this class only here, and only to
            // null.
            Password = null;
            SmartCardPIN?.Clear();
            SmartCardPIN = null;
        }
    }
}
