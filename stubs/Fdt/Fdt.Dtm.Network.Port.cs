// Stand-in for the FDT standard types of the namespace Fdt.Dtm.Network.Port, written from their callers in this repository
// (the type is only the target of a using alias).

namespace Fdt.Dtm.Network.Port
{
    public class PortNode
    {
    }
}
