/*
 * Extension methods translate between Microsoft.Extensions.Logging levels and the engine SDK's
 * levels in both directions. Both enums have seven members and are paired by name, so a round trip
 * gives back the starting level.
 */
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.SdkExtensions
{
    /// <summary>
    /// Log levels match one to one; values outside an enum's members throw.
    /// </summary>
    public static class LogLevelConversions
    {
        /// <summary>
        /// Information is the one level whose name differs, becoming Info. A value cast from an
        /// integer outside LogLevel's members throws.
        /// </summary>
        public static HorizonLogLevel ToSdkLogLevel(this LogLevel level) => level switch
        {
            LogLevel.Trace => HorizonLogLevel.Trace,
            LogLevel.Debug => HorizonLogLevel.Debug,
            LogLevel.Information => HorizonLogLevel.Info,
            LogLevel.Warning => HorizonLogLevel.Warning,
            LogLevel.Error => HorizonLogLevel.Error,
            LogLevel.Critical => HorizonLogLevel.Critical,
            LogLevel.None => HorizonLogLevel.None,
            _ => throw new ArgumentOutOfRangeException(nameof(level), level, null)
        };

        /// <summary>
        /// Info maps back to Information, so calling ToSdkLogLevel and then ToLogLevel returns the
        /// original level.
        /// </summary>
        public static LogLevel ToLogLevel(this HorizonLogLevel level) => level switch
        {
            HorizonLogLevel.Trace => LogLevel.Trace,
            HorizonLogLevel.Debug => LogLevel.Debug,
            HorizonLogLevel.Info => LogLevel.Information,
            HorizonLogLevel.Warning => LogLevel.Warning,
            HorizonLogLevel.Error => LogLevel.Error,
            HorizonLogLevel.Critical => LogLevel.Critical,
            HorizonLogLevel.None => LogLevel.None,
            _ => throw new ArgumentOutOfRangeException(nameof(level), level, null)
        };
    }
}
