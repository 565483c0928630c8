/*
 * Stand-in for Microsoft.Reporting.WinForms' report viewer, a report renderer that is not rebuilt
 * here: the control shows the report's name, its parameters and the rows of its data sources as
 * plain text.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum ProcessingMode { Local, Remote }

    public enum ZoomMode { Percent, FullPage, PageWidth }

    public enum DisplayMode { Normal, PrintLayout }

    public class ReportParameter
    {
        public ReportParameter(string name, string value) { Name = name; Value = value; }
        public string Name { get; }
        public string Value { get; }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, DataTable value) { Name = name; Value = value; }
        public string Name { get; }
        public DataTable Value { get; }
    }

    public class LocalReport
    {
        public string ReportPath { get; set; }
        public string ReportEmbeddedResource { get; set; }
        public string DisplayName { get; set; }
        public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();
        public IList<ReportParameter> Parameters { get; } = new List<ReportParameter>();

        /// <summary>
        /// In this stub each call appends, so a name set twice appears twice and undefined names
        /// are kept. The real LocalReport.SetParameters sets values of parameters the report
        /// defines and throws for an unknown name.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (var parameter in parameters) Parameters.Add(parameter);
        }
    }

    public class ReportViewer : TextBox
    {
        public ReportViewer()
        {
            Multiline = true;
            ReadOnly = true;
            ScrollBars = ScrollBars.Both;
        }

        public LocalReport LocalReport { get; } = new LocalReport();
        public ProcessingMode ProcessingMode { get; set; }
        public ZoomMode ZoomMode { get; set; }
        public DisplayMode DisplayMode { get; private set; }

        public void SetDisplayMode(DisplayMode mode) => DisplayMode = mode;

        public void RefreshReport()
        {
            var lines = new List<string> { LocalReport.DisplayName };
            lines.AddRange(LocalReport.Parameters.Select(p => $"{p.Name}: {p.Value}"));
            foreach (var source in LocalReport.DataSources)
            {
                lines.Add("");
                lines.Add(source.Name);
                lines.Add(string.Join("\t", source.Value.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                lines.AddRange(source.Value.Rows.Cast<DataRow>().Select(r => string.Join("\t", r.ItemArray)));
            }
            Text = string.Join("\r\n", lines);
        }
    }
}
