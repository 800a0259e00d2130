using System.Net;
using System.Security;

namespace EvteTo.Horizon.Client.Extensions
{
    public static class SecureStringExtensions
    {
        public static string ToPlainString(this SecureString value) =>
            value == null ? null : new NetworkCredential(string.Empty, value).Password;

        /// <summary>
        /// Compares the contents; a null on either side gives false.
        /// </summary>
        public static bool EqualsTo(this SecureString value, SecureString other) =>
            value != null && other != null && value.Length == other.Length
            && value.ToPlainString() == other.ToPlainString();
    }
}
