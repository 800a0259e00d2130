/*
 * Maps printer redirection data between the SDK's printer list and the application's printer info
 * objects. Each read of PrinterList builds a fresh collection, so edits to that collection reach
 * the SDK only when a list is assigned back.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Extensions.Localization;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Services;

public class PrinterService : IPrinterService
{
    public ObservableCollection<IPrinterDeviceInfo> PrinterList
    {
        get
        {
            var managedCollection = new ObservableCollection<IPrinterDeviceInfo>();
            foreach (var printer in HorizonClient.Current().PrinterList)
            {
                managedCollection.Add(new PrinterDeviceInfo(printer.Name, printer.IsDefault, printer.IsSelected));
            }

            return managedCollection;
        }
        set
        {
            var printerList = new ObservableCollection<IHorizonPrinterInfo>();
            // Assigning null sends the SDK an empty printer list.
            if (value != null)
            {
                foreach (var printer in value)
                {
                    printerList.Add(HorizonClient.Current().CreateHorizonPrinterInfo(printer.Name, printer.IsDefault, printer.IsSelected));
                }
            }

            // The SDK's whole list is replaced, not merged.
            HorizonClient.Current().PrinterList = printerList.ToList();
        }
    }

    /// <summary>
    /// Passes the redirection option straight through to the SDK with no conversion.
    /// </summary>
    public PrinterRedirectionOption PrinterRedirOption
    {
        get => HorizonClient.Current().PrinterRedirOption;
        set => HorizonClient.Current().PrinterRedirOption = value;
    }
}
