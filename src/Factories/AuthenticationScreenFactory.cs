/*
 * Maps the authentication type that a server requests to the screen that collects it. Every screen
 * is built from the server and the authentication request. SAML and RSA user passcode produce
 * null, and so does any type without a case, so callers must read null as "no screen to show".
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Models.Authentications;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Factories {
  public class AuthenticationScreenFactory : IAuthenticationScreenFactory {
    public IAuthenticationScreen CreateScreen( IServer server, IHorizonAuthentication auth) {
      // The screen starts out null and stays null unless a case below assigns one.
      IAuthenticationScreen screen = null;
      switch ( auth.AuthType ) {
        case HorizonAuthType.Kerberos:
          screen = new WindowsPasswordScreen( server, auth );
          break;
        case HorizonAuthType.KerberosPass:
          screen = new WindowsPasswordChangeScreen( server, auth );
          break;
        case HorizonAuthType.SecurId:
          screen = new SecurIdPasscodeScreen( server, auth );
          break;
        case HorizonAuthType.SecurIdNextCode:
          screen = new SecurIdNextTokencodeScreen( server, auth );
          break;
        case HorizonAuthType.SecurIdNewPin:
          screen = new SecurIdPinChangeScreen( server, auth );
          break;
        case HorizonAuthType.SecurIdWait:
          screen = new SecurIdWaitScreen( server, auth );
          break;
        case HorizonAuthType.Anonymous:
          screen = new AnonymousScreen( server, auth );
          break;
        case HorizonAuthType.Saml:
          // SAML will revert the user for external web logon, so no need to prompt
          break;
        case HorizonAuthType.RsaMsUserPassCode:
          // RSA 8.0 will prompt for login, so no need to prompt
          break;
        case HorizonAuthType.Disclaimer:
          screen = new DisclaimerScreen( server, auth );
          break;
        // The AppDef type is answered with the peer certificate screen.
        case HorizonAuthType.AppDef:
          screen = new PeerCertificateScreen( server, auth );
          break;
        // Both smart card types use the same screen class and differ only in the string key passed
        // as its third argument.
        case HorizonAuthType.SmartCard:
          screen = new SmartCardScreen( server, auth, "SmartCardAuth" );
          break;
        case HorizonAuthType.SmartCardPin:
          screen = new SmartCardScreen( server, auth, "SmartCardReAuth" );
          break;
        case HorizonAuthType.OAuthRefreshToken:
          screen = new OAuthRefreshTokenScreen( server, auth );
          break;
        case HorizonAuthType.OAuthCode:
          screen = new OAuthCodeScreen( server, auth );
          break;
      }
      return screen;
    }
  }
}
