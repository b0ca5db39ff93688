using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      /// <summary>
      /// Describes a module device type.
      /// </summary>
      public interface IModuleTypeConfiguration : ITypeConfiguration
      {
            /// <summary>
            /// Gets the classifications of the module.
            /// </summary>
            IEnumerable<DeviceClassification> ModuleClassifications { get; }
      }
}
