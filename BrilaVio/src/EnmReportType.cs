/*
 * Kinds of report: calls counted per hour or per day.
 */
namespace BrilaVio;

public enum enmReportType
{
    CALLS_PER_HOUR,
    CALLS_PER_DAY
}
