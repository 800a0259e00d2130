namespace EvteTo.Horizon.Client.Contracts
{
    public interface IRtavDeviceInfo
    {
        /// <summary>
        /// Null for the placeholder entries, which exist only for display.
        /// </summary>
        string Id { get; }
        string Name { get; }
        RtavMicrophoneOption MicrophoneOption { get; }
    }
}
