using System.Diagnostics;

namespace EvteTo.Horizon.Client.Extensions
{
    public static class UriExtensions
    {
        /// <summary>
        /// Opens the URI with the desktop's handler (normally the browser) through xdg-open.
        /// The text is unescaped first, all but the characters that would change its meaning, unless
        /// <paramref name="unescape"/> is false, which callers need when the URI nests escaped parts.
        /// </summary>
        public static void Open(this Uri uri, bool unescape = true)
        {
            var text = uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString;
            var startInfo = new ProcessStartInfo("xdg-open") { UseShellExecute = false };
            startInfo.ArgumentList.Add(unescape ? uri.ToString() : text);
            Process.Start(startInfo)?.Dispose();
        }

        /// <summary>
        /// Appends a relative path to the builder's path with exactly one '/' between them.
        /// </summary>
        public static void AppendPath(this UriBuilder builder, string relativePath)
        {
            builder.Path = builder.Path.TrimEnd('/') + "/" + relativePath?.TrimStart('/');
        }
    }
}
