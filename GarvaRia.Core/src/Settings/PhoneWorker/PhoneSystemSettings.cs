/*
 * Maps a JSON settings document onto typed classes: Root gathers the phone-system, Postgres,
 * customer, MQTT and logging sections, and Logging nests LogLevel. Each JsonPropertyName pins the
 * exact key, so renaming a property keeps binding intact, while changing an attribute value
 * changes which key is read.
 */
using System.Text.Json.Serialization;

namespace GarvaRia.Core.settings.PhoneWorker
{
    /// <summary>
    /// Differs from GarvaRia.Core.Settings.PhoneSystemSettings: it has WhiteLabelAtlasID, lacks
    /// CallbackURL and does not implement IPhoneSystemSettings, so the two cannot stand in for each
    /// other.
    /// </summary>
    public class PhoneSystemSettings
    {
        [JsonPropertyName("PhoneSystem")]
        public string PhoneSystem { get; set; }

        [JsonPropertyName("Username")]
        public string Username { get; set; }

        [JsonPropertyName("Password")]
        public string Password { get; set; }

        [JsonPropertyName("SIPServer")]
        public string SIPServer { get; set; }

        [JsonPropertyName("WhiteLabelAtlasID")]
        public string WhiteLabelAtlasID { get; set; }
    }

    public class PostgresSettings
    {
        [JsonPropertyName("ConnectionString")]
        public string ConnectionString { get; set; }

        [JsonPropertyName("Schema")]
        public string Schema { get; set; }

        [JsonPropertyName("CreationString")]
        public string CreationString { get; set; }
    }

    public class CustomerInfo
    {
        [JsonPropertyName("Identifier")]
        public string Identifier { get; set; }

        [JsonPropertyName("Location")]
        public string Location { get; set; }
    }

    public class MQTT
    {
        [JsonPropertyName("ConnectionString")]
        public string ConnectionString { get; set; }

        [JsonPropertyName("Username")]
        public string Username { get; set; }

        [JsonPropertyName("Password")]
        public string Password { get; set; }
    }

    public class LogLevel
    {
        [JsonPropertyName("Default")]
        public string Default { get; set; }

        /// <summary>
        /// The JSON key contains dots, which a C# name cannot, so it needs the explicit mapping.
        /// </summary>
        [JsonPropertyName("Microsoft.Hosting.Lifetime")]
        public string MicrosoftHostingLifetime { get; set; }
    }

    public class Logging
    {
        [JsonPropertyName("LogLevel")]
        public LogLevel LogLevel { get; set; }
    }

    /// <summary>
    /// ClientPhoneSystemInstance.Settings holds this type; a section missing from the JSON leaves
    /// its property null.
    /// </summary>
    public class Root
    {
        [JsonPropertyName("PhoneSystemSettings")]
        public PhoneSystemSettings PhoneSystemSettings { get; set; }

        [JsonPropertyName("PostgresSettings")]
        public PostgresSettings PostgresSettings { get; set; }

        [JsonPropertyName("CustomerInfo")]
        public CustomerInfo CustomerInfo { get; set; }

        [JsonPropertyName("MQTT")]
        public MQTT MQTT { get; set; }

        [JsonPropertyName("Logging")]
        public Logging Logging { get; set; }
    }

}
