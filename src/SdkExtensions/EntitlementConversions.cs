/*
 * Extension methods carry the engine SDK's protocol, layout, size, entitlement-type and source
 * values over to the client contract's types, or back. Each switch pairs members by name, not by
 * number, so reordering either enum keeps the results. Protocol and layout go both ways,
 * entitlement type only from contract to SDK, and source only from SDK to contract.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.SdkExtensions
{
    /// <summary>
    /// Protocol, layout, size, type and source conversions. Values outside an enum's members become
    /// INVALID for protocols and throw otherwise.
    /// </summary>
    public static class EntitlementConversions
    {
        /// <summary>
        /// PROTOCOL_INVALID has no arm of its own, so it falls to the discard and gives
        /// RemoteProtocol.INVALID. ToHorizonProtocol then turns that back into PROTOCOL_INVALID.
        /// </summary>
        public static RemoteProtocol ToRemoteProtocol(this HorizonProtocol protocol) => protocol switch
        {
            HorizonProtocol.PROTOCOL_PCOIP => RemoteProtocol.PCOIP,
            HorizonProtocol.PROTOCOL_RDP => RemoteProtocol.RDP,
            HorizonProtocol.PROTOCOL_BLAST => RemoteProtocol.BLAST,
            _ => RemoteProtocol.INVALID
        };

        /// <summary>
        /// An integer cast such as (RemoteProtocol)99 also lands on PROTOCOL_INVALID instead of
        /// throwing, unlike the layout, type and source conversions below.
        /// </summary>
        public static HorizonProtocol ToHorizonProtocol(this RemoteProtocol protocol) => protocol switch
        {
            RemoteProtocol.PCOIP => HorizonProtocol.PROTOCOL_PCOIP,
            RemoteProtocol.RDP => HorizonProtocol.PROTOCOL_RDP,
            RemoteProtocol.BLAST => HorizonProtocol.PROTOCOL_BLAST,
            _ => HorizonProtocol.PROTOCOL_INVALID
        };

        /// <summary>
        /// A value outside the five named layouts throws ArgumentOutOfRangeException with the
        /// parameter name and the bad value attached.
        /// </summary>
        public static DesktopLayout ToDesktopLayout(this HorizonDesktopLayout layout) => layout switch
        {
            HorizonDesktopLayout.MULTIMONITOR => DesktopLayout.MULTIMONITOR,
            HorizonDesktopLayout.FULLSCREEN => DesktopLayout.FULLSCREEN,
            HorizonDesktopLayout.WINDOW_SMALL => DesktopLayout.WINDOW_SMALL,
            HorizonDesktopLayout.WINDOW_LARGE => DesktopLayout.WINDOW_LARGE,
            HorizonDesktopLayout.CUSTOM => DesktopLayout.CUSTOM,
            _ => throw new ArgumentOutOfRangeException(nameof(layout), layout, null)
        };

        public static HorizonDesktopLayout ToHorizonDesktopLayout(this DesktopLayout layout) => layout switch
        {
            DesktopLayout.MULTIMONITOR => HorizonDesktopLayout.MULTIMONITOR,
            DesktopLayout.FULLSCREEN => HorizonDesktopLayout.FULLSCREEN,
            DesktopLayout.WINDOW_SMALL => HorizonDesktopLayout.WINDOW_SMALL,
            DesktopLayout.WINDOW_LARGE => HorizonDesktopLayout.WINDOW_LARGE,
            DesktopLayout.CUSTOM => HorizonDesktopLayout.CUSTOM,
            _ => throw new ArgumentOutOfRangeException(nameof(layout), layout, null)
        };

        /// <summary>
        /// Width and height are copied as they are, because this method does no clamping or
        /// validation of its own.
        /// </summary>
        public static DesktopSize ToDesktopSize(this HorizonSize size) => new DesktopSize(size.Width, size.Height);

        public static HorizonSize ToHorizonSize(this DesktopSize size) =>
            new HorizonSize { Width = size.Width, Height = size.Height };

        public static HorizonEntitlementType ToHorizonEntitlementType(this EntitlementType type) => type switch
        {
            EntitlementType.Desktop => HorizonEntitlementType.Desktop,
            EntitlementType.Application => HorizonEntitlementType.Application,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };

        /// <summary>
        /// A source that is neither Broker nor Titan throws, so it never becomes a default contract
        /// value.
        /// </summary>
        public static EntitlementSource ToSource(this HorizonEntitlementSource source) => source switch
        {
            HorizonEntitlementSource.Broker => EntitlementSource.Broker,
            HorizonEntitlementSource.Titan => EntitlementSource.Titan,
            _ => throw new ArgumentOutOfRangeException(nameof(source), source, null)
        };
    }
}
