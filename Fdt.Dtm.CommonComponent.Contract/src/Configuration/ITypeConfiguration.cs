using Fdt.Dtm.Functions;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      /// <summary>
      /// Describes the behavior of a device type.
      /// </summary>
      public interface ITypeConfiguration
      {
            /// <summary>
            /// Gets the identity information.
            /// </summary>
            IdentityInfo Identity { get; }

            /// <summary>
            /// Gets the dataset format id.
            /// </summary>
            DatasetFormatId DatasetFormatId { get; }

            /// <summary>
            /// Gets the supported dataset formats.
            /// </summary>
            IEnumerable<DatasetFormatId> SupportedDatasetFormats { get; }

            /// <summary>
            /// Gets the bus categories.
            /// </summary>
            IEnumerable<BusCategory> BusCategories { get; }

            /// <summary>
            /// Gets the documents of the device type.
            /// </summary>
            IEnumerable<Document> Documents { get; }

            /// <summary>
            /// Gets the static functions of the device.
            /// </summary>
            IEnumerable<StaticFunctionDescription> StaticFunctions { get; }

            /// <summary>
            /// Gets all device roles of the device.
            /// </summary>
            IEnumerable<Role> DeviceRoles { get; }

            /// <summary>
            /// Gets the communication capability information.
            /// </summary>
            CommunicationCapability CommunicationSupport { get; }

            string Date { get; }

            string Descriptor { get; }

            /// <summary>
            /// Gets all device identification information of the device type for a given bus category.
            /// </summary>
            /// <param name="busCategory">The bus category.</param>
            IEnumerable<DeviceIdentInfo> GetDeviceIdentInfos(BusCategory busCategory);
      }
}
