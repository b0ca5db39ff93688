// Stand-in for the FDT standard types of the namespace Fdt.Dtm.Reporting, written from their callers in this repository.

namespace Fdt.Dtm.Reporting
{
    public class ReportInfo
    {
        // Holds ExecutableReport and ReportGroup objects.
        public FdtList<object> AvailableReports { get; set; }

        public void Verify()
        {
        }
    }

    public class ExecutableReport
    {
        public int ReportId { get; set; }

        public int? LinkedFunctionId { get; set; }
    }

    public class ReportGroup
    {
        // Holds ExecutableReport objects.
        public FdtList<object> ReportItems { get; set; }
    }
}
