/*
 * Either Disabled, which is 0 and the default, or Enabled.
 */
namespace EvteTo.Horizon.Client.Contracts.Preferences
{
    public enum ProtocolCertMode
    {
        Disabled,
        Enabled
    }
}
