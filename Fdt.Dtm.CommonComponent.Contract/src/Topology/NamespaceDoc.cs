using System.Runtime.CompilerServices;
namespace Fdt.Dtm.CommonComponent.Contract.Topology
{
	/// <summary>
	/// This is a type that serves as a documentation for the namespace <c>Fdt.Dtm.CommonComponent.Contract.Topology</c>.<br />
	/// <para />
	/// Fdt.Dtm.CommonComponent.Contract.Topology namespace contains data tyeps related to a topology.
	/// </summary>
	internal class NamespaceDoc
	{
	}
}
