using Fdt.Dtm.CommonComponent.Contract.Configuration;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      /// <summary>
      /// This abstract object describes a field device behavior.
      /// </summary>
      public interface IDeviceTypeConfiguration : ITypeConfiguration
      {
            DeviceTypeCategory Category { get; }

            IEnumerable<DeviceClassification> DeviceClassifications { get; }
      }
}
