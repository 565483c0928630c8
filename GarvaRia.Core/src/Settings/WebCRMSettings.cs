/*
 * Holds a fetch timeout, CRM API keys keyed by string, and phone-system settings that implement
 * IPhoneSystemSettings.
 */
using System.Collections.Generic;

namespace GarvaRia.Core.Settings
{
    public class FetchClientSettings
    {
        public int FetchTimeout { get; set; }
    }
    public class PhoneSystemSettings : IPhoneSystemSettings
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string PhoneSystem { get; set; }
        public string CallbackURL { get; set; }

        public string SIPServer { get; set; }
    }
    public class WebCRMSettings
    {
        public Dictionary<string, string> ApiKeys { get; set; }
        /// <summary>
        /// This is a public field, not a property; System.Text.Json ignores it unless IncludeFields
        /// is enabled.
        /// </summary>
        public string url;
    }
}
