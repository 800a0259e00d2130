using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    public class ServerGeneralErrorEventArgs
    {
        public IServer Server { get; set; }

        public ErrorTypes Kind { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Set only for errors that end the client with a known exit code.
        /// </summary>
        public ExitCode? ExitCode { get; set; }
    }
}
