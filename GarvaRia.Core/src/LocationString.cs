/*
 * Groups a broker, client and location ids, and login credentials as settable strings.
 */
namespace GarvaRia.Core
{
    public class LocationString
    {
        public string Broker { set; get; }
        public string ClientId { set; get; }
        public string LocationId { set; get; }
        public string UserName { set; get; }
        public string Password { set; get; }
    }
}
