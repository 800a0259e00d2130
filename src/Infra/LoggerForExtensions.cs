/*
 * Gives any ILogger a For() call that returns a LogWriter over it.
 */
namespace EvteTo.Horizon.Client.Infra
{
    public static class LoggerForExtensions
    {
        public static LogWriter For(this Microsoft.Extensions.Logging.ILogger logger) => new LogWriter(logger);
    }
}
