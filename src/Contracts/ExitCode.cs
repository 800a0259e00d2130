/*
 * Exit reasons a launch can report. The command-line parameters always report none.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public enum ExitCode
    {
        NotEntitled,
        TunnelAccidentalDisconnect,
        TunnelFailedToConnect
    }
}
