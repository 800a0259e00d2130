/*
 * Wraps an ILogger in a small readonly struct whose methods pass each message template and its
 * arguments to the matching Microsoft.Extensions.Logging extension, one level per method; it holds
 * only the logger reference, so copying it is cheap.
 */
using Microsoft.Extensions.Logging;

namespace EvteTo.Horizon.Client.Infra
{
    /// <summary>
    /// Short-named logging calls on a logger; messages are message templates with their arguments.
    /// </summary>
    public readonly struct LogWriter
    {
        private readonly ILogger logger;

        public LogWriter(ILogger logger)
        {
            this.logger = logger;
        }

        public void Trace(string message, params object[] args) => logger.LogTrace(message, args);

        public void Debug(string message, params object[] args) => logger.LogDebug(message, args);

        public void Info(string message, params object[] args) => logger.LogInformation(message, args);

        public void Warn(string message, params object[] args) => logger.LogWarning(message, args);

        public void Error(string message, params object[] args) => logger.LogError(message, args);

        /// <summary>
        /// Logs at Error level with the exception attached, whereas Error logs no exception.
        /// </summary>
        public void Exception(Exception e, string message, params object[] args) => logger.LogError(e, message, args);
    }
}
