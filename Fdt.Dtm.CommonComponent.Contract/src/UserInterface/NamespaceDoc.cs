using System.Runtime.CompilerServices;
namespace Fdt.Dtm.CommonComponent.Contract.UserInterface
{
	/// <summary>
	/// This is a type that serves as a documentation for the namespace <c>Fdt.Dtm.CommonComponent.Contract.UserInterface</c>.<br />
	/// <para />
	/// This namespace contains types, which the GUI are available for the client.
	/// </summary>
	internal class NamespaceDoc
	{

	}
}
