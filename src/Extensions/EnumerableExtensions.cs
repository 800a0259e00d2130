/*
 * Turns a null sequence into an empty one, so callers can enumerate it without a null check.
 */
namespace EvteTo.Horizon.Client.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> OrEmpty<T>(this IEnumerable<T> source) => source ?? [];
    }
}
