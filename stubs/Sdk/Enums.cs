// Stand-in for the vendor's client engine SDK (its enums): a plain stand-in, not the real thing.
namespace EvteTo.Horizon.Client.SDK;

public enum HorizonProtocol { PROTOCOL_INVALID, PROTOCOL_PCOIP, PROTOCOL_RDP, PROTOCOL_BLAST }

public enum HorizonDesktopLayout { MULTIMONITOR, FULLSCREEN, WINDOW_SMALL, WINDOW_LARGE, CUSTOM }

public enum HorizonEntitlementType { Desktop, Application }

public enum HorizonEntitlementSource { Broker, Titan }

public enum HorizonCertificateState { Unknown, Valid, SelfSigned, Invalid }

public enum HorizonCertificateErrorCode { Unknown, Untrusted, Expired, NameMismatch, SelfSigned }

public enum HorizonUsbDeviceState { Disconnected, Connected }

public enum HorizonStorageDriveState { Disconnected, Connected }

public enum HorizonUsbSessionState { Unavailable, Available }

public enum HorizonStorageDriveSessionState { Unavailable, Available }

public enum HorizonAudioOutDeviceSelectOption { Default, All, Preferred }

public enum HorizonRtavMicrophoneOption { All, Default, Specific }

public enum HorizonCertificateMode { NoVerification, RejectInsecureConnections }

public enum HorizonProtocolCertMode { Disabled, Enabled }

public enum HorizonLogLevel { Trace, Debug, Info, Warning, Error, Critical, None }

public enum PrinterRedirectionOption { All, Default, Selected }

public enum HorizonAuthType
{
    Kerberos,
    KerberosPass,
    SecurId,
    SecurIdNextCode,
    SecurIdNewPin,
    SecurIdWait,
    Anonymous,
    Saml,
    RsaMsUserPassCode,
    Disclaimer,
    AppDef,
    SmartCard,
    SmartCardPin,
    OAuthRefreshToken,
    OAuthCode
}

public enum HorizonInstallFileFlag { Install, AddOnly }

public enum HorizonSessionDisconnectedReason { Normal, SessionStolen }

public enum HorizonRelativeMouseSupport { NOT_SUPPORTED, LOCAL_ONLY, REMOTE_ENABLED }

public enum HorizonAppMultiSessionMode { None, Enabled, Disabled, Enforced }

public enum HorizonShortcutLocation { Desktop, StartMenu }

public enum HorizonWebrtcSharingPerm { HORIZON_WEBRTC_SHARING_ALLOW, HORIZON_WEBRTC_SHARING_DENY }
