/*
 * Shapes a calls-by-hour report in three views: rows by hour and weekday, per-hour chart points,
 * and wide detail rows. Counts are nullable, so missing data stays null rather than zero.
 */
using System.Collections.Generic;

namespace GarvaRia.Core.Models.Report;

public class CallsByHourReportModel
{
    public List<CallsPerHour> CallsList { get; set; }

    public List<CallsPerHourChart> CallsPerHourChart { get; set; }

    public List<CallsPerHourDetail> CallsPerHourDetails { get; set; }
}

/// <summary>
/// Keys a count by both hour and weekday name.
/// </summary>
public class CallsPerHour
{
    public int? Hour { get; set; }

    public string WeekOfDay { get; set; }

    public int? Calls { get; set; }
}

/// <summary>
/// A chart point keyed by hour alone, without a weekday.
/// </summary>
public class CallsPerHourChart
{
    public int? Hrs { get; set; }

    public int? Calls { get; set; }
}

/// <summary>
/// Twenty-four nullable long columns suffixed 00 to 23; their type differs from the int counts
/// above, so copying a count in widens it implicitly.
/// </summary>
public class CallsPerHourDetail
{
    public long? ID_00 { get; set; }

    public long? ID_01 { get; set; }

    public long? ID_02 { get; set; }

    public long? ID_03 { get; set; }

    public long? ID_04 { get; set; }

    public long? ID_05 { get; set; }

    public long? ID_06 { get; set; }

    public long? ID_07 { get; set; }

    public long? ID_08 { get; set; }

    public long? ID_09 { get; set; }

    public long? ID_10 { get; set; }

    public long? ID_11 { get; set; }

    public long? ID_12 { get; set; }

    public long? ID_13 { get; set; }

    public long? ID_14 { get; set; }

    public long? ID_15 { get; set; }

    public long? ID_16 { get; set; }

    public long? ID_17 { get; set; }

    public long? ID_18 { get; set; }

    public long? ID_19 { get; set; }

    public long? ID_20 { get; set; }

    public long? ID_21 { get; set; }

    public long? ID_22 { get; set; }

    public long? ID_23 { get; set; }

}
