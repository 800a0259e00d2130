using System.Text.Json;
using System.Text.Json.Serialization;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models;

/// <summary>
/// Model of server connection.
/// </summary>
public class ServerConnection : IServerConnection
{
    #region Public Properties

    /// <summary>
    /// Model constructor
    /// </summary>
    public ServerConnection() { }

    /// <summary>
    /// Option to connect using a hostname from Uri. Connect using aliases otherwise.
    /// </summary>
    public bool IsFromURI { get; set; }

    /// <summary>
    /// Hostname or IP address.
    /// </summary>
    public Uri ServerAddress { get; set; }

    /// <summary>
    /// Connected server on actual Horizon DC.
    /// </summary>
    public Uri EffectiveAddress { get; set; }

    /// <summary>
    /// Connected server mid value.
    /// </summary>
    public string Mid { get; set; }

    /// <summary>
    /// Connected server user name.
    /// </summary>
    public string UserName { get; set; }

    /// <summary>
    /// Connected server domain name.
    /// </summary>
    public string DomainName { get; set; }

    /// <summary>
    /// Connected server horizon id.
    /// </summary>
    public string HorizonId { get; set; }

    /// <summary>
    /// Unattended is enabled or not
    /// </summary>
    public bool Unattended { get; set; }

    /// <summary>
    /// Unauthenticated Access account to use
    /// </summary>
    public string UnauthenticatedAccessAccount { get; set; }

    /// <summary>
    /// SecurID username if RSA is enabled for the connection.
    /// </summary>
    public string RsaUserName { get; set; }

    #endregion Public Properties

    #region Public Methods

    ///<inheritdoc/>
    public override string ToString()
    {
        // Web defaults give camelCase property names and case-insensitive reading; null properties
        // are left out so unset fields do not clutter the output.
        JsonSerializerOptions jsonOptions = new(JsonSerializerDefaults.Web)
        {
            WriteIndented = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        };

        // Serializes the public properties of this instance, so the output changes whenever a
        // property is added or removed. The text is indented JSON, meant for logging or display
        // rather than round-tripping.
        return JsonSerializer.Serialize(this, jsonOptions);
    }

    #endregion Public Methods
}
