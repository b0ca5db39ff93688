using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      /// <exclude />
      internal class NamespaceDoc
      {
      }
}
