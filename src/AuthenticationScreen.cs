/*
 * Abstract base that exposes an SDK authentication object's parameter dictionary as an
 * IAuthenticationScreen, with subclasses supplying only Name. Every dictionary member forwards to
 * authentication.Parameters, so reads and writes act directly on the SDK's parameters and no copy
 * is kept.
 */
using System.Collections;
using System.Collections.Generic;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    internal abstract class AuthenticationScreen : IAuthenticationScreen
    {
        private readonly IHorizonAuthentication authentication;

        public abstract string Name { get; }

        /// <summary>
        /// Read through on every access rather than cached, so each call sees the SDK object's
        /// current Parameters.
        /// </summary>
        private HorizonAuthenticationParameters Parameters => authentication.Parameters;

        /// <summary>
        /// This property and the two flags below return null when the authentication object is
        /// null.
        /// </summary>
        public string Error => authentication?.Error;

        public IServer Server { get; private set; }

        public bool? IsReAuthentication => authentication?.IsReAuthentication;

        public bool? HasPartnerAppCredential => authentication?.HasPartnerAppCredential;

        public AuthenticationScreen(IServer server, IHorizonAuthentication authentication)
        {
            this.Server = server;
            this.authentication = authentication;
        }

        public object this[string key] => Parameters[key];

        public int Count => Parameters.Count;

        public IEnumerable<string> Keys => Parameters.Keys;

        public bool ContainsKey(string key) => Parameters.ContainsKey(key);

        public T GetValue<T>(string key) => Parameters.GetValue<T>(key);

        public bool TryGetValue<T>(string key, out T value) => Parameters.TryGetValue(key, out value);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => Parameters.GetEnumerator();

        /// <summary>
        /// The non-generic enumerator comes from a separate SDK method, not from the generic one.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => Parameters.GetNonGenericEnumerator();

        public void Add(string key, object value) => Parameters.Add(key, value);

        public bool Remove(string key) => Parameters.Remove(key);

        public void Clear() => Parameters.Clear();
    }
}
