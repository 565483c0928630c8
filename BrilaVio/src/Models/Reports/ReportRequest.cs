/*
 * Holds a report query: the MQTT client, location and client IDs, a from/to date range kept as
 * strings, and a UTC offset in minutes.
 */
namespace BrilaVio.Models.Reports
{
    internal class ReportRequest
    {
        public string MqttClientId { get; set; }
        public string LocationId { get; set; }
        public string ClientId { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public int UtcMinutesDifference { get; set; }
    }
}
