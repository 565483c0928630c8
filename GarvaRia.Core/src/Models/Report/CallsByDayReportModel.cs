/*
 * Shapes a calls-by-day report: dated per-day rows feed both the list and the chart, while detail
 * rows spread counts across weekday columns.
 */
using GarvaRia.Core.DatabaseModels;
using System;
using System.Collections.Generic;


namespace GarvaRia.Core.Models.Report;

public class CallsByDayReportModel
{
    public List<CallsPerDay> CallsList { get; set; }

    public List<CallsPerDay> CallsPerDayChart { get; set; }

    public List<CallsPerDayDetail> CallsPerDayDetails { get; set; }
}

public class CallsPerDay
{
    public System.DateTime? DateOfCall { get; set; }

    public string DayOfWeek { get; set; }

    public int? DayNumber { get; set; }

    public double? Calls { get; set; }
}

/// <summary>
/// Holds one row with a nullable count in each weekday column from Sun to Sat; days that are never
/// set stay null.
/// </summary>
public class CallsPerDayDetail
{
    public double? Sun { get; set; }
    public double? Mon { get; set; }
    public double? Tue { get; set; }
    public double? Wed { get; set; }
    public double? Thus { get; set; }
    public double? Fri { get; set; }
    public double? Sat { get; set; }
}
