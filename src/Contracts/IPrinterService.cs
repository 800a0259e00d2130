/*
 * Holds the printer list as an ObservableCollection, which raises change notifications to bound
 * views, plus the redirection option.
 */
using System.Collections.ObjectModel;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Contracts
{
    public interface IPrinterService
    {
        ObservableCollection<IPrinterDeviceInfo> PrinterList { get; set; }
        PrinterRedirectionOption PrinterRedirOption { get; set; }
    }
}
