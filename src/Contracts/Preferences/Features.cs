/*
 * The features that IGroupPolicies.IsFeatureDisabled can be asked about.
 */
namespace EvteTo.Horizon.Client.Contracts.Preferences
{
    public enum Features
    {
        TrueSSO,
        FeatureAddins,
        AutomaticallyConnectUSBOnStartup,
        WinCodeDownload,
        ComplianceCheck
    }
}
