/*
 * Holds an audio output device's identifier and description, either copied from an SDK device or
 * given directly. Two devices count as equal when both strings match, against any
 * IAudioOutDeviceInfo.
 */
using System;

using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    public class AudioOutDeviceInfo : IAudioOutDeviceInfo, IEquatable<IAudioOutDeviceInfo>
    {
        public AudioOutDeviceInfo(string guid, string description)
        {
            Guid = guid;
            Description = description;
        }
        public AudioOutDeviceInfo(IHorizonAudioOutDeviceInfo deviceInfo)
        {
            Guid = deviceInfo.Guid;
            Description = deviceInfo.Description;
        }

        public string Guid { get; }

        public string Description { get; }
        public override bool Equals(object obj)
        {
            if (obj is not IAudioOutDeviceInfo target)
            {
                return false;
            }
            return Guid == target.Guid && Description == target.Description;
        }

        public override int GetHashCode()
        {
            // XOR of both string hashes, so objects that are equal under Equals get the same hash.
            return Guid.GetHashCode() ^ Description.GetHashCode();
        }

        bool IEquatable<IAudioOutDeviceInfo>.Equals(IAudioOutDeviceInfo other)
        {
            // Null-conditional access lets a null argument be compared instead of throwing.
            return (Guid == other?.Guid && Description == other?.Description);
        }

        public override string ToString()
        {
            // String formatting shows the description.
            return Description;
        }
    }
}
