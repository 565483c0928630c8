/*
 * Carries an authorization code with its client id, CRM name and redirect URL.
 */
namespace GarvaRia.Core
{
    public class CRMAuthorizationCodeMQTT
    {
        public string ClientId { get; set; }

        public string AuthorizationCode { get; set; }

        public string CRM { get; set; }

        public string RedirectUrl { get; set; }
}
}
