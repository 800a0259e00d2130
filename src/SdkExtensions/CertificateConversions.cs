/*
 * Translates certificate enums between the SDK and the client: state and error codes come in from
 * the SDK, while verification and protocol modes go out to it. The inbound conversions read SDK
 * results, and the outbound ones pass user or policy settings to the SDK.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.SdkExtensions
{
    /// <summary>
    /// Certificate state and mode conversions. Values outside an enum's members become Unknown
    /// where the target has it and throw otherwise.
    /// </summary>
    public static class CertificateConversions
    {
        /// <summary>
        /// For example, an SDK state cast from an integer that matches no member returns
        /// CertificateState.Unknown instead of throwing.
        /// </summary>
        public static CertificateState ToCertificateState(this HorizonCertificateState state) => state switch
        {
            HorizonCertificateState.Valid => CertificateState.Valid,
            HorizonCertificateState.SelfSigned => CertificateState.SelfSigned,
            HorizonCertificateState.Invalid => CertificateState.Invalid,
            _ => CertificateState.Unknown
        };

        /// <summary>
        /// Four codes map by name; any other value becomes PeerCertificateErrorCode.Unknown.
        /// </summary>
        public static PeerCertificateErrorCode ToPeerCertificateErrorCode(this HorizonCertificateErrorCode code) => code switch
        {
            HorizonCertificateErrorCode.Untrusted => PeerCertificateErrorCode.Untrusted,
            HorizonCertificateErrorCode.Expired => PeerCertificateErrorCode.Expired,
            HorizonCertificateErrorCode.NameMismatch => PeerCertificateErrorCode.NameMismatch,
            HorizonCertificateErrorCode.SelfSigned => PeerCertificateErrorCode.SelfSigned,
            _ => PeerCertificateErrorCode.Unknown
        };

        /// <summary>
        /// Only two modes are mapped; any other value, such as an out-of-range cast, throws
        /// ArgumentOutOfRangeException carrying the offending value.
        /// </summary>
        public static HorizonCertificateMode ToSdkCertificateMode(this CertificateVerifyMode mode) => mode switch
        {
            CertificateVerifyMode.NoVerification => HorizonCertificateMode.NoVerification,
            CertificateVerifyMode.RejectInsecureConnections => HorizonCertificateMode.RejectInsecureConnections,
            _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null)
        };

        /// <summary>
        /// Follows the same rule as the mode above; Disabled is Preference's default
        /// ProtocolCertMode, so an untouched preference maps without error.
        /// </summary>
        public static HorizonProtocolCertMode ToSdkProtocolCertMode(this ProtocolCertMode mode) => mode switch
        {
            ProtocolCertMode.Disabled => HorizonProtocolCertMode.Disabled,
            ProtocolCertMode.Enabled => HorizonProtocolCertMode.Enabled,
            _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null)
        };
    }
}
