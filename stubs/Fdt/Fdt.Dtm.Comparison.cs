// Stand-in for the FDT standard types of the namespace Fdt.Dtm.Comparison, written from their callers in this repository.

namespace Fdt.Dtm.Comparison
{
    public class ComparisonResult
    {
    }
}
