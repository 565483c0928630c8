/*
 * Pairs an enmReportType value with a display name, both held in plain backing fields with no
 * checks.
 */
namespace BrilaVio.Models.Report;
public class ReportType
{
    private enmReportType _reporttype;
    private string _name;

    public enmReportType Reporttype
    {
        get { return _reporttype; }
        set { _reporttype = value; }
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

}
