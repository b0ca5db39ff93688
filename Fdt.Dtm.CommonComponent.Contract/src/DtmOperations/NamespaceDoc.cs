using System.Runtime.CompilerServices;
namespace Fdt.Dtm.CommonComponent.Contract.DtmOperations
{
    /// <summary>
    /// This is a type that serves as a documentation for the namespace <c>Fdt.Dtm.CommonComponent.Contract.DtmOperations</c>.<br />
    /// <para />
    /// Fdt.Dtm.CommonComponent.Contract is a subsystem of Common Component. It realizes shared data types which are used by
    /// API subsystem, Common Component Runtime, UI subsystem, Infrastructure subsystem and Common Component Runtime clients.
    /// </summary>
    internal class NamespaceDoc
    {
    }
}
