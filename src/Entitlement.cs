/*
 * Adapts an SDK entitlement to the client's IEntitlement contract. It forwards nearly every
 * property and method to the wrapped object, converting between SDK and client enums and sizes
 * through extension methods. Auto-connect is the exception: it is stored on the owning server,
 * keyed by this entitlement's Id. The multi-launch capability flags are derived from IsApplication
 * and the SDK's AppMultiSessionMode, and the Protocol setter falls back to the first supported
 * protocol when the requested one is not allowed. Raw<T> hands the wrapped SDK object to callers
 * that need it.
 */
using System;
using System.Collections.Generic;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace EvteTo.Horizon.Client.Models
{
    public class Entitlement : IEntitlement
    {
        private readonly ILogger logger;
        private IServer server;
        private IHorizonEntitlement entitlement;

        public Entitlement(IServer server, IHorizonEntitlement entitlement, ILogger logger)
        {
            this.server = server;
            this.entitlement = entitlement;
            this.logger = logger;
        }

        public string Id => entitlement.Id;

        public string Name => entitlement.Name;

        /// <summary>
        /// Checks the type with is before the as cast, so a mismatch throws InvalidCastException
        /// instead of returning null. A null wrapped entitlement also fails the check and throws.
        /// </summary>
        public T Raw<T>() where T : class
        {
            if (!(entitlement is T))
            {
                throw new InvalidCastException($"Can not cast {nameof(Entitlement)} to {typeof(T)}.");
            }

            return entitlement as T;
        }

        /// <summary>
        /// This property and the next two are write-only: their values are pushed into the SDK
        /// entitlement and cannot be read back through this class.
        /// </summary>
        public string BrokerUrl { set => entitlement.BrokerUrl = value; }

        public System.Security.SecureString DSpecToken { set => entitlement.DSpecToken = value; }

        public System.Security.SecureString SamlArtifact { set => entitlement.SamlArtifact = value; }

        public bool IsDesktop => entitlement.IsDesktop;

        public EntitlementSource Source => entitlement.Source.ToSource();

        public bool IsCollaboration => entitlement.IsCollaboration;

        public bool IsApplication => entitlement.IsApplication;

        public bool IsApplicationSession => entitlement.IsApplicationSession;

        public bool HasRemotableAssests => entitlement.HasRemotableAssests;

        /// <summary>
        /// Read and written through the server by Id, not on the SDK entitlement.
        /// </summary>
        public bool IsAutoConnect
        {
            get => server.IsAutoConnectTo(Id);
            set => server.SetAutoConnect(Id, value);
        }

        public bool IsFavorite
        {
            get => entitlement.IsFavorite;
            set => entitlement.IsFavorite = value;
        }
        public bool AutoConnectUsbOnStartup
        {
            get => entitlement.AutoConnectUsbOnStartup;
            set => entitlement.AutoConnectUsbOnStartup = value;
        }
        public bool AutoConnectUsbOnInsert
        {
            get => entitlement.AutoConnectUsbOnInsert;
            set => entitlement.AutoConnectUsbOnInsert = value;
        }

        public void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidpidList)
        {
            entitlement.SetAutoConnectUsbDevicesOnStartup(vidpidList);
        }

        public void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidpidList)
        {
            entitlement.SetAutoConnectUsbDevicesOnInsert(vidpidList);
        }

        public bool IsMultiLaunchMode { get => entitlement.IsMultiLaunchMode; set => entitlement.IsMultiLaunchMode = value; }
        /// <summary>
        /// These three flags are false for any non-application entitlement. For applications,
        /// Enforced sets IsMultiLaunchEnforcedOn, Enabled or Disabled allow the mode to be changed,
        /// and any mode other than None allows multi-launch.
        /// </summary>
        public bool IsMultiLaunchEnforcedOn => IsApplication && entitlement.AppMultiSessionMode == HorizonAppMultiSessionMode.Enforced;

        public bool MultiLaunchChangeAllowed => IsApplication && (entitlement.AppMultiSessionMode == HorizonAppMultiSessionMode.Enabled || entitlement.AppMultiSessionMode == HorizonAppMultiSessionMode.Disabled);

        public bool CanMultiLaunch => IsApplication && entitlement.AppMultiSessionMode != HorizonAppMultiSessionMode.None;

        public bool CanPreLaunch => entitlement.CanPreLaunch;

        public bool CanLogoff => entitlement.CanLogoff;

        public bool CanReset => entitlement.CanReset;

        public bool CanRestart => entitlement.CanRestart;

        public RemoteProtocol Protocol
        {
            get
            {
                return entitlement.PreferredProtocol.ToRemoteProtocol();
            }
            set
            {
                // Example: with a supported list [A, B] and a requested value C, it logs an info
                // line and stores A instead, while a request for B stores B. An empty supported
                // list stores the requested value unchecked. SupportedProtocols builds a new list
                // on each read here.
                if (SupportedProtocols?.Count > 0 && !SupportedProtocols.Contains(value))
                {
                    logger.For().Info("Changed to use first allowed protocol {Protocol0} as the specified {Protocol} is not allowed.", SupportedProtocols[0], value);
                    entitlement.PreferredProtocol = SupportedProtocols[0].ToHorizonProtocol();
                    return;
                }

                entitlement.PreferredProtocol = value.ToHorizonProtocol();
            }
        }

        public RemoteProtocol DefaultProtocol => entitlement.DefaultProtocol.ToRemoteProtocol();

        public IList<RemoteProtocol> SupportedProtocols
        {
            get
            {
                // Returns a newly built list on each call, so changes to it do not reach the
                // entitlement.
                IList<RemoteProtocol> protocols = new List<RemoteProtocol>();
                foreach (HorizonProtocol protocol in entitlement.SupportedProtocols.OrEmpty())
                {
                    protocols.Add(protocol.ToRemoteProtocol());
                }

                return protocols;
            }
        }

        public DesktopLayout DesktopLayout
        {
            get => entitlement.DesktopLayout.ToDesktopLayout();
            set => entitlement.DesktopLayout = value.ToHorizonDesktopLayout();
        }

        public DesktopSize DesktopSize
        {
            get => entitlement.ViewSize.ToDesktopSize();
            set => entitlement.ViewSize = value.ToHorizonSize();
        }

        public IList<int> Monitors { get => entitlement.Monitors; set => entitlement.Monitors = value; }
        /// <summary>
        /// Resolutions are converted between the SDK size type and DesktopSize in both directions
        /// on every access.
        /// </summary>
        public DesktopSize PreferredRemoteResolution { get => entitlement.PreferredRemoteResolution.ToDesktopSize(); set => entitlement.PreferredRemoteResolution = value.ToHorizonSize(); }
        public DesktopSize RemoteResolution { get => entitlement.RemoteResolution.ToDesktopSize(); set => entitlement.RemoteResolution = value.ToHorizonSize(); }
        public int RemoteSystemDPI { get => entitlement.RemoteSystemDPI; set => entitlement.RemoteSystemDPI = value; }
        public int PreferredRemoteSystemDPI { get => entitlement.PreferredRemoteSystemDPI; set => entitlement.PreferredRemoteSystemDPI = value; }

        public string OriginId => entitlement.OriginId;

        public string SessionId => entitlement.SessionId;

        public string GetAppPreferredIcon()
        {
            return entitlement.GetAppPreferredIcon();
        }

        public string GetJumpListIconWithPath()
        {
            return entitlement.GetJumpListIconWithPath();
        }

        public bool CreateDesktopShortcut()
        {
            // Both shortcut methods make the same SDK call with a different location and return
            // its result.
            return entitlement.CreateShortcuts(HorizonShortcutLocation.Desktop);
        }

        public bool CreateStartMenuShortcut()
        {
            return entitlement.CreateShortcuts(HorizonShortcutLocation.StartMenu);
        }

        public void AddRedirectUrl(string redirectUrl)
        {
            entitlement.AddRedirectUrl(redirectUrl);
        }

        public void SetFilePathList(IList<string> filePaths)
        {
            // The SDK receives an array copy, not the caller's list.
            var list = new string[filePaths.Count];
            filePaths.CopyTo(list, 0);
            entitlement.SetFilePathList(list);
        }

        public void SetAppCommandLine(string appCmdLine)
        {
            entitlement.SetAppCommandLine(appCmdLine);
        }
    }
}
