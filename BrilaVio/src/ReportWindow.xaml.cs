/*
 * Lets the user pick a report type and date range, sends a report request through the app's
 * message client, and draws the reply later in a local RDLC report viewer. The button click stores
 * formatted dates in StartDate and EndDate, and the render methods later read them as report
 * parameters, so a click must come before a reply for the dates to appear. The reply arrives
 * through the ReportDataReceived event, and MQClient_ReportDataReceived routes it by report type
 * to AvgCallsPerDay or AvgCallsPerHour. Each of those turns the model into a DataSet by a JSON
 * round trip, computes totals and an average, binds tables and parameters, and refreshes the
 * viewer. Window_Unloaded detaches the event handler.
 */
#nullable disable

using GarvaRia.Core;
using BrilaVio.Models.Report;
using GarvaRia.Core.Models.Report;
using BrilaVio.Models.Reports;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ReportParameter = Microsoft.Reporting.WinForms.ReportParameter;

namespace BrilaVio;

/// <summary>
/// Interaction logic for ReportWindow.xaml
/// </summary>
public partial class ReportWindow : Window
{
    /// <summary>
    /// The short date pattern "d" with the en-US culture gives month/day/year text, whatever the
    /// machine's culture is.
    /// </summary>
    private static string DT_SPECIFIER = "d";
    private static string DT_CULTURE = "en-US";

    public IList<ReportType> ReportTypes { get; set; } = new List<ReportType>();
    /// <summary>
    /// Display strings for the report's FromDate and ToDate parameters. They stay empty until the
    /// first Generate click.
    /// </summary>
    private string StartDate = "";
    private string EndDate = "";
    public ReportWindow()
    {
        // These two entries are the only report types that MQClient_ReportDataReceived handles.
        ReportTypes.Add(new() { Name = "Calls per Day", Reporttype = enmReportType.CALLS_PER_DAY });
        ReportTypes.Add(new() { Name = "Calls per Hour", Reporttype = enmReportType.CALLS_PER_HOUR });

        // Removing the handler before adding it keeps this instance from being attached twice.
        // Window_Unloaded removes it again.
        App.MQClient.ReportDataReceived -= MQClient_ReportDataReceived;
        App.MQClient.ReportDataReceived += MQClient_ReportDataReceived;

        InitializeComponent();
        DataContext = this;
        // Both pickers start on today, so the default range is a single day.
        dtFrom.SelectedDate = DateTime.Now;
        dtTo.SelectedDate = DateTime.Now;
        Loaded += ReportWindow_Loaded;
    }

    private void ReportWindow_Loaded(object sender, RoutedEventArgs e)
    {
        reportViewer.ZoomMode = ZoomMode.PageWidth;
    }

    /// <summary>
    /// Sends the request and returns without waiting for data. The wait cursor stays on until the
    /// reply handler resets it.
    /// </summary>
    private async void btnGenerateReport_Click(object sender, RoutedEventArgs e)
    {
        // A cleared or unreadable date leaves SelectedDate empty, so no report is asked for.
        if (dtFrom.SelectedDate == null || dtTo.SelectedDate == null)
        {
            MessageBox.Show("Please select a From Date and a To Date.");
            return;
        }
        Cursor = Cursors.Wait;
        var reportType = ((ReportType)cboReportType.SelectedItem).Reporttype;
        StartDate = dtFrom.SelectedDate.Value.ToString(DT_SPECIFIER, CultureInfo.CreateSpecificCulture(DT_CULTURE));
        EndDate = dtTo.SelectedDate.Value.ToString(DT_SPECIFIER, CultureInfo.CreateSpecificCulture(DT_CULTURE));

        //Date time is converted to UTC
        var fromDate = dtFrom.SelectedDate.Value.ToUniversalTime();
        // Stretches the end of the range to the last second of the chosen day. For a date at
        // midnight, adding one day, subtracting one minute and adding 59 seconds gives 23:59:59 on
        // the same day, and that value is then converted to UTC.
        var toDate = dtTo.SelectedDate.Value.AddDays(1).AddMinutes(-1).AddSeconds(59).ToUniversalTime();

        ReportRequest request = new()
        {
            FromDate = fromDate.ToString(CultureInfo.CreateSpecificCulture(DT_CULTURE)),
            ToDate = toDate.ToString(CultureInfo.CreateSpecificCulture(DT_CULTURE)),
            UtcMinutesDifference = (int)TimeZoneInfo.Local.GetUtcOffset(dtFrom.SelectedDate.Value).TotalMinutes,
            ClientId = App.ClientName,
            LocationId = App.LocationName,
            MqttClientId = App.MqttClientId            
        };        
        // Awaiting this only covers sending the request. The report data comes back later through
        // ReportDataReceived.
        await App.MQClient.SendCallHistoryDataRequest(request, reportType);
    }

    private async Task MQClient_ReportDataReceived(object data, enmReportType reportType, bool hasError)
    {
        // The cursor goes through the Dispatcher because the event may be raised off the UI
        // thread. It is reset before the error check, so it is restored on failure too.
        Dispatcher.Invoke(() => Cursor = Cursors.Arrow);
        if (hasError)
        {
            MessageBox.Show("Failed to load report data.");
            return;
        }
        // Report types other than these two fall through, and nothing is shown.
        switch (reportType)
        {
            case enmReportType.CALLS_PER_HOUR:
                AvgCallsPerHour((CallsByHourReportModel)data);
                break;
            case enmReportType.CALLS_PER_DAY:
                AvgCallsPerDay((CallsByDayReportModel)data);
                break;
        }
        // Nothing else is awaited here. This line just ends the async method with a completed
        // task.
        await Task.CompletedTask;
    }

    /// <summary>
    /// The report definitions are loaded from a "Reports" folder next to the executing assembly.
    /// </summary>
    private string ReportFolderPath => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, "Reports");

    private void AvgCallsPerDay(CallsByDayReportModel reportModel)
    {
        try
        {
            // Serializing the model and reading the JSON back as a DataSet turns each collection
            // property of the model into a table. The tables are then addressed by position.
            var callData = JsonConvert.SerializeObject(reportModel, Formatting.Indented);
            var ds = JsonConvert.DeserializeObject<DataSet>(callData)!;
            // All three tables must have rows. Otherwise the user gets a message and no report is
            // drawn.
            if (ds.Tables[0] == null ||
                ds.Tables[0].Rows.Count == 0 ||
                ds.Tables[1] == null ||
                ds.Tables[1].Rows.Count == 0 ||
                ds.Tables[2] == null ||
                ds.Tables[2].Rows.Count == 0)
            {
                MessageBox.Show("Failed to load data for the Report");
                return;
            }

            // The tables are renamed by position so that the name lookups below find them.
            ds.Tables[0].TableName = "tblActCallsPerDay";
            ds.Tables[1].TableName = "tblActCallsPerDayChart";
            ds.Tables[2].TableName = "tblActCallsPerDayDetails";
            // The total is the sum of Calls. The day count includes only rows with nonzero Calls,
            // so days without calls don't lower the average. For example, rows 10, 0 and 21 give a
            // total of 31 over 2 days, and integer division gives an average of 15.
            var totalCall = Convert.ToInt32(ds.Tables["tblActCallsPerDay"].Compute("Sum(Calls)", ""));
            var totalDays = ds.Tables["tblActCallsPerDay"].Select("Calls <> 0").Length;
            // This guards the division when every row has zero calls: the average then becomes the
            // total, which is 0.
            if (totalDays == 0)
            {
                totalDays = 1;
            }

            var avgCalls = totalCall / totalDays;
            if (ds.Tables["tblActCallsPerDayDetails"].Rows.Count == 0)
            {
                ds.Tables["tblActCallsPerDayDetails"].Rows.Add(ds.Tables["tblActCallsPerDayDetails"].NewRow());
            }

            //Passing dates and call statistics as report parameter
            List<ReportParameter> prms = new()
            {
                new ReportParameter("FromDate", StartDate),
                new ReportParameter("ToDate", EndDate),
                new ReportParameter("AvgCalls", Convert.ToString(avgCalls)),
                new ReportParameter("TotalCalls", Convert.ToString(totalCall))
            };

            reportViewer.ProcessingMode = ProcessingMode.Local;
            reportViewer.LocalReport.ReportEmbeddedResource = "FI_Reports.rpt_Avg_Calls_By_Days.rdlc";
            reportViewer.LocalReport.ReportPath = Path.Combine(ReportFolderPath, "rpt_Avg_Calls_By_Days.rdlc");
            // The old sources are cleared so that a second generation doesn't leave the previous
            // report's tables bound.
            reportViewer.LocalReport.DataSources.Clear();
            reportViewer.LocalReport.DisplayName = "Average calls by Day";
            // The parameter names must match the parameters declared in the .rdlc definition, or
            // SetParameters throws.
            reportViewer.LocalReport.SetParameters(prms);

            // The data source names must match the dataset names inside the report definition.
            reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsAvgCallsPerDay_Details", ds.Tables["tblActCallsPerDayDetails"]));
            reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsAvgCallsPerDay_Chart", ds.Tables["tblActCallsPerDayChart"]));

            // Runs the refresh on the thread that owns the WinForms viewer control.
            reportViewer.Invoke(new Action(() =>
            {
                reportViewer.SetDisplayMode(DisplayMode.Normal);
                reportViewer.ZoomMode = ZoomMode.FullPage;
                reportViewer.RefreshReport();
            }));
        }
        catch (Exception ex)
        {
            // Any failure in conversion, binding or rendering is logged with the customer
            // identifier and reported to the user as a generic message.
            RaygunLogger.LogErrorWithInternalId(ref App._raygunClient, App.MQClient.GetCustomerInternalIdentifier(), ex);
            MessageBox.Show("Could not load Report");
        }
    }

    private void AvgCallsPerHour(CallsByHourReportModel reportModel)
    {
        try
        {
            var callData = JsonConvert.SerializeObject(reportModel, Formatting.Indented);
            var ds = JsonConvert.DeserializeObject<DataSet>(callData)!;
            if (ds.Tables[0] == null ||
                ds.Tables[0].Rows.Count == 0 ||
                ds.Tables[1] == null ||
                ds.Tables[1].Rows.Count == 0 ||
                ds.Tables[2] == null ||
                ds.Tables[2].Rows.Count == 0)
            {
                MessageBox.Show("Failed to load data for the Report");
                return;
            }

            ds.Tables[0].TableName = "tblActCallsPerHourPerDay";
            ds.Tables[1].TableName = "tblAvgCallsPerHourChart";
            ds.Tables[2].TableName = "tblAvgCallsPerHourDetails";

            int totalCall = 0;
            int totalHours = 0;

            // If the first row's Calls is DBNull, the total and the hour count stay 0, and the
            // average comes out as 0.
            if (ds.Tables["tblActCallsPerHourPerDay"].Rows[0]["Calls"] != DBNull.Value)
            {
                totalCall = Convert.ToInt32(ds.Tables["tblActCallsPerHourPerDay"].Compute("Sum(Calls)", ""));   
                totalHours = ds.Tables["tblActCallsPerHourPerDay"].Select("calls <> 0").Length;             
            }

            if (totalHours == 0)
            {
                totalHours = 1;
            }      
            
            // Decimal division keeps fractions here, unlike the per-day report. For example, 25
            // calls over 2 hours gives 12.5.
            var avgCalls = Convert.ToDecimal(totalCall) / Convert.ToDecimal(totalHours);

            if (ds.Tables["tblAvgCallsPerHourDetails"].Rows.Count == 0)
            {
                ds.Tables["tblAvgCallsPerHourDetails"].Rows.Add(ds.Tables["tblAvgCallsPerHourDetails"].NewRow());
            }

            List<ReportParameter> prms = new()
            {
                new ReportParameter("FromDate", StartDate),
                new ReportParameter("ToDate", EndDate),
                new ReportParameter("AvgCalls", Convert.ToString(avgCalls)),
                new ReportParameter("TotalCalls", Convert.ToString(totalCall))
            };

            reportViewer.ProcessingMode = ProcessingMode.Local;
            reportViewer.LocalReport.ReportEmbeddedResource = "FI_Reports.rpt_Avg_Calls_Per_Hours.rdlc";
            reportViewer.LocalReport.ReportPath = Path.Combine(ReportFolderPath, "rpt_Avg_Calls_Per_Hours.rdlc");
            reportViewer.LocalReport.DataSources.Clear();
            reportViewer.LocalReport.DisplayName = "Average calls by Hour";
            reportViewer.LocalReport.SetParameters(prms);

            // The chart table is padded to all 24 hours and labelled before it is bound.
            var hourDataTable = UpdateHrs(ds.Tables["tblAvgCallsPerHourChart"]);

            reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsAvgCallPerHour", ds.Tables["tblAvgCallsPerHourDetails"]));
            reportViewer.LocalReport.DataSources.Add(new ReportDataSource("dsAvgCallPerHourChart", hourDataTable));
            reportViewer.Invoke(new Action(() =>
            {
                reportViewer.SetDisplayMode(DisplayMode.Normal);
                reportViewer.ZoomMode = ZoomMode.FullPage;                
                reportViewer.RefreshReport();
            }));
        }
        catch (Exception ex)
        {
            RaygunLogger.LogErrorWithInternalId(ref App._raygunClient, App.MQClient.GetCustomerInternalIdentifier(), ex);
            MessageBox.Show("Could not load Report");
        }
    }

    /// <summary>
    /// Changes the given table in place and returns it. It adds a HrString column if needed, then
    /// adds a row with only Hrs set for each hour from 0 to 23 that is missing. Finally it labels
    /// every row that has an Hrs value with 12-hour text, for example 0 gives "12 AM" and 13 gives
    /// "01 PM", using the current culture's AM/PM designators.
    /// </summary>
    private DataTable UpdateHrs(DataTable dt)
    {
        if (!dt.Columns.Contains("HrString"))
        {
            dt.Columns.Add("HrString", typeof(string));
        }
        for (int i = 0; i < 24; i++)
        {
            // The filter compares Hrs against the hour written as quoted text, for example
            // Hrs='5'.
            if (dt.Select("Hrs='" + i.ToString() + "'").Length == 0)
            {
                DataRow dr1 = dt.NewRow();
                dr1["Hrs"] = i;
                dt.Rows.Add(dr1);
                dt.AcceptChanges();
            }
        }
        for (int i = 0; i <= dt.Rows.Count - 1; i++)
        {
            if (dt.Rows[i]["Hrs"] != DBNull.Value)
            {
                int hrs = Convert.ToInt32(dt.Rows[i]["Hrs"]);
                dt.Rows[i]["HrString"] = DateTime.Today.AddHours(hrs).ToString("hh tt");
            }
        }
        return dt;
    }

    /// <summary>
    /// Detaches from the message client so the client's event no longer holds a reference to this
    /// window or calls it.
    /// </summary>
    private void Window_Unloaded(object sender, RoutedEventArgs e)
    {
        App.MQClient.ReportDataReceived -= MQClient_ReportDataReceived;
    }

    private void spReportReviewer_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Keeps the WinForms host filling its container, 5 pixels shorter than the container's
        // height.
        winHost.Height = (int)spReportReviewer.ActualHeight - 5;
        winHost.Width = (int)spReportReviewer.ActualWidth;
    }

    private void dtFrom_LostFocus(object sender, RoutedEventArgs e)
    {
        // If either date is empty, the lifted comparison is false and nothing is corrected. A From
        // date later than To is clamped to the To date.
        if(dtFrom.SelectedDate > dtTo.SelectedDate)
        {
            MessageBox.Show("From Date cannot be later than To Date.");
            dtFrom.SelectedDate = dtTo.SelectedDate;
        }
    }

    private void dtTo_LostFocus(object sender, RoutedEventArgs e)
    {
        // This mirrors the From check: a To date earlier than From is raised to the From date.
        if (dtTo.SelectedDate < dtFrom.SelectedDate)
        {
            MessageBox.Show("To Date cannot be earlier than From Date.");
            dtTo.SelectedDate = dtFrom.SelectedDate;
        }
    }
}
