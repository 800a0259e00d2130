/*
 * Immutable pair of an extension name and its display name, both fixed at construction and not
 * validated.
 */
using EvteTo.Horizon.Client.Contracts.Preferences;

namespace EvteTo.Horizon.Client.Preferences
{
    public class AppExtension : IAppExtension
    {
        public AppExtension(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public string Name { get; }

        public string DisplayName { get; }
    }
}
