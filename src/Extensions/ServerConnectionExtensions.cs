using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Extensions
{
    public static class ServerConnectionExtensions
    {
        /// <summary>
        /// False when the parameters ask for another user than the connection's: a different user
        /// name, domain, HorizonId or unauthenticated access account (names compared without case),
        /// or a different unattended mode. Values the parameters leave unset match anything.
        /// </summary>
        public static bool IsSameUser(this IServerConnection connection, IParametricPreference parameters)
        {
            if (parameters == null)
            {
                return true;
            }

            static bool Same(string given, string current, StringComparison comparison) =>
                string.IsNullOrEmpty(given) || string.Equals(given, current, comparison);

            return Same(parameters.UserName, connection.UserName, StringComparison.OrdinalIgnoreCase)
                && Same(parameters.DomainName, connection.DomainName, StringComparison.OrdinalIgnoreCase)
                && Same(parameters.HorizonId, connection.HorizonId, StringComparison.Ordinal)
                && Same(parameters.UnauthenticatedAccessAccount, connection.UnauthenticatedAccessAccount,
                    StringComparison.OrdinalIgnoreCase)
                && (parameters.Unattended == null || parameters.Unattended == connection.Unattended);
        }
    }
}
