using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.SdkExtensions
{
    public static class ShortcutsExtensions
    {
        /// <summary>
        /// Replaces the target's items with the installed shortcuts; null shortcuts clear it.
        /// </summary>
        public static void FromHorizonShortcuts(this IList<string> target, HorizonShortcuts shortcuts)
        {
            var items = shortcuts?.Items?.ToList() ?? [];
            target.Clear();
            foreach (var item in items)
            {
                target.Add(item);
            }
        }
    }
}
