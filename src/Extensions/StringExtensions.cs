using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// An absolute URI from a URL, or https for a bare host (with or without port and path).
        /// Null for blank text or text that makes no URI.
        /// </summary>
        public static Uri BuildUri(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            var text = value.Trim();
            if (!text.Contains("://"))
            {
                text = Uri.UriSchemeHttps + "://" + text;
            }

            return Uri.TryCreate(text, UriKind.Absolute, out var uri) ? uri : null;
        }

        /// <summary>
        /// An https URI from a host or URL; an http URL is moved to https. Null for any other
        /// scheme or text that makes no URI.
        /// </summary>
        public static Uri BuildHttpsUri(this string value)
        {
            var uri = value.BuildUri();
            if (uri == null || uri.Scheme == Uri.UriSchemeHttps)
            {
                return uri;
            }

            if (uri.Scheme != Uri.UriSchemeHttp)
            {
                return null;
            }

            var builder = new UriBuilder(uri) { Scheme = Uri.UriSchemeHttps };
            if (uri.IsDefaultPort)
            {
                builder.Port = -1;
            }

            return builder.Uri;
        }

        /// <summary>
        /// Ordinal comparison; either side may be null, and null sorts first.
        /// </summary>
        public static int Compare(this string value, string other) => string.CompareOrdinal(value, other);

        public static int CompareNoCase(this string value, string other) =>
            string.Compare(value, other, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Keeps the first and last <paramref name="visible"/> characters and masks the rest with
        /// '*'. A string of 2 * visible characters or fewer is masked whole.
        /// </summary>
        public static string MaskMiddle(this string value, int visible)
        {
            if (value == null)
            {
                return null;
            }

            visible = Math.Max(visible, 0);
            if (value.Length <= 2 * visible)
            {
                return new string('*', value.Length);
            }

            return value[..visible] + new string('*', value.Length - 2 * visible) + value[^visible..];
        }

        // Format: tokens split by ':' or whitespace; TLSv1.1/TLSv1.2 enable a version, "!TLSv..." are dropped, the rest joined by ':' is the cipher string.
        /// <summary>
        /// False, with both versions off and no cipher string, when the policy is blank or enables
        /// no TLS version.
        /// </summary>
        public static bool ParseSSLCipherList(this string policy, out bool enableTLSv1_1, out bool enableTLSv1_2,
            out string cipherString)
        {
            enableTLSv1_1 = false;
            enableTLSv1_2 = false;
            cipherString = null;
            if (string.IsNullOrWhiteSpace(policy))
            {
                return false;
            }

            var ciphers = new List<string>();
            foreach (var token in policy.Split([':', ' ', '\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries))
            {
                if (token.Equals("TLSv1.1", StringComparison.OrdinalIgnoreCase))
                {
                    enableTLSv1_1 = true;
                }
                else if (token.Equals("TLSv1.2", StringComparison.OrdinalIgnoreCase))
                {
                    enableTLSv1_2 = true;
                }
                else if (!token.StartsWith("!TLSv", StringComparison.OrdinalIgnoreCase))
                {
                    ciphers.Add(token);
                }
            }

            if (!enableTLSv1_1 && !enableTLSv1_2)
            {
                return false;
            }

            cipherString = string.Join(':', ciphers);
            return true;
        }

        /// <summary>
        /// Reads back what RemoteProtocol?.ToString() wrote: a member name in any case. Null for ""
        /// or an unknown name.
        /// </summary>
        public static RemoteProtocol? ValueToRemoteProtocol(this string value)
        {
            foreach (var protocol in Enum.GetValues<RemoteProtocol>())
            {
                if (string.Equals(protocol.ToString(), value?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return protocol;
                }
            }

            return null;
        }
    }
}
