namespace BrilaVio.Models.Report
{
    /// <summary>
    /// One name and value pair passed to a report; the value may be null.
    /// </summary>
    public class ReportFormParameters
    {
        /// <summary>
        /// This property allows the developers to assign the name of the parameters for the report. And their value.
        /// </summary>
        public string ParamName { get; set; }
        public object? ParamValue { get; set; }
    }
}
