using System;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      /// <summary>
      /// This type represents a module device type information.
      /// </summary>
      public sealed class ModuleTypeConfiguration : TypeConfiguration, IModuleTypeConfiguration
      {
            private readonly IList<DeviceClassification> _ModuleClassifications;

            /// <summary>
            /// Constructor of the deviceTypeConfiguration.
            /// </summary>
            /// <param name="deviceTypeIdentity">Name, vendor and id of the device.</param>
            /// <param name="datasetFormatId">Id of the dataset format.</param>
            /// <param name="busCategory">Bus information.</param>
            /// <param name="communicationSupport">Will be used to set the _COMM_SUPPORT tag.</param>
            /// <param name="classification">classification information. 
            /// Will be used to set the _MODULE._CLASS_REF tag. At least one classification infrmation must be specified.</param> 
            public ModuleTypeConfiguration(IdentityInfo deviceTypeIdentity, DatasetFormatId datasetFormatId, BusCategory busCategory, 
                  CommunicationCapability communicationSupport, DeviceClassification classification)
                  : base(deviceTypeIdentity, datasetFormatId, busCategory, communicationSupport)
            {
                  if (classification == null)
                  {
                        throw new ArgumentNullException("classification");
                  }

                  _ModuleClassifications = new List<DeviceClassification>() { classification };
            }

            /// <summary>
            /// Get the classifications of the module.
            /// </summary>
            public IEnumerable<DeviceClassification> ModuleClassifications
            {
                  get { return _ModuleClassifications; }
            }

            /// <summary>
            /// Add module classification information.
            /// </summary>
            /// <param name="classification">The classification.</param>
            public void AddModuleClassification(DeviceClassification classification)
            {
                  if (classification == null)
                  {
                        throw new ArgumentNullException("classification");
                  }

                  _ModuleClassifications.Add(classification);
            }
      }
}
