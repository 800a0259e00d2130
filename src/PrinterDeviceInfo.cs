/*
 * Immutable record of a printer's name and its default and selected flags, all fixed in the
 * constructor with no validation of the name.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models
{
    /// <summary>
    /// A local printer offered for redirection.
    /// </summary>
    public class PrinterDeviceInfo : IPrinterDeviceInfo
    {
        public PrinterDeviceInfo(string name, bool isDefault, bool isSelected)
        {
            Name = name;
            IsDefault = isDefault;
            IsSelected = isSelected;
        }

        public string Name { get; }

        public bool IsDefault { get; }

        public bool IsSelected { get; }
    }
}
