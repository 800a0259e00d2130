/*
 * One authentication step. Its Name tells front ends which step it is, and its Server receives the
 * answer. The screen also acts as a string-keyed bag of values that can be read as a given type,
 * added, removed and enumerated.
 */
namespace EvteTo.Horizon.Client.Contracts
{
    public interface IAuthenticationScreen : IEnumerable<KeyValuePair<string, object>>
    {
        string Name { get; }
        string Error { get; }
        IServer Server { get; }
        /// <summary>
        /// Nullable. The console front end passes this value unchanged to CancelLogin when it gives
        /// up on a screen.
        /// </summary>
        bool? IsReAuthentication { get; }
        bool? HasPartnerAppCredential { get; }
        object this[string key] { get; }
        int Count { get; }
        IEnumerable<string> Keys { get; }

        bool ContainsKey(string key);
        T GetValue<T>(string key);
        bool TryGetValue<T>(string key, out T value);
        void Add(string key, object value);
        bool Remove(string key);
        void Clear();
    }
}
