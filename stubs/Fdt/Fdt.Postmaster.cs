// Stand-in for the FDT standard types of the namespace Fdt.Postmaster, written from their callers in this repository:
// both are only the targets of file aliases (Core Managers/TopologyManager.TopologyService.cs:18-19) and no member of them is used.

namespace Fdt.Postmaster
{
    public enum MaintenanceType
    {
    }

    public enum ParameterCategory
    {
    }
}
