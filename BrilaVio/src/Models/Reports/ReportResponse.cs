/*
 * Report replies share an error flag, a message and the MQTT client ID; two subclasses each add a
 * payload, one with average calls by day and one with average calls by hour.
 */
using GarvaRia.Core.Models.Report;

namespace BrilaVio.Models.Reports
{
    internal class ReportResponse
    {
        public bool IsError { get; set; }
        public string Message { get; set; }
        public string MqttClientId { get; set; }
    }

    internal class AvgCallsByDayReportResponse : ReportResponse
    {
        public CallsByDayReportModel AvgCallsByDay { get; set; }
    }

    internal class AvgCallsByHourReportResponse : ReportResponse
    {
        public CallsByHourReportModel AvgCallsByHour { get; set; }
    }
}
