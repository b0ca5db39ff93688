using Fdt.BusOffered;
using Fdt.Dtm.Functions;
using System;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      /// <summary>
      /// This abstract object describes a field device behavior.
      /// </summary>
      public abstract class TypeConfiguration : ITypeConfiguration
      {
            private readonly IList<BusCategory> _BusCategories;
            private readonly IList<DatasetFormatId> _SupportedDatasetFormats;
            private readonly IList<StaticFunctionDescription> _StaticFunctions;
            private readonly IList<Role> _DeviceRoles;
            private readonly IList<Document> _Documents;
            private readonly IDictionary<BusCategory, IList<DeviceIdentInfo>> _DeviceIdentInfoDictionary;

            /// <summary>
            /// Constructor of the device type configuration.
            /// </summary>
            /// <param name="deviceTypeIdentity">Name, vendor and id of the device.</param>
            /// <param name="datasetFormatId">Id of the dataset format.</param>
            /// <param name="busCategory">The bus category of the device type.</param>
            /// <param name="communicationSupport">Will be used to set the _COMM_SUPPORT tag.</param>
            /// <remarks>
            /// The DTM can specify additional bus categories by calling AddBusCategory on the returned type configuration.
            /// </remarks>         
            protected TypeConfiguration(IdentityInfo deviceTypeIdentity, DatasetFormatId datasetFormatId, BusCategory busCategory, CommunicationCapability communicationSupport)
            {
                  if (deviceTypeIdentity == null)
                  {
                        throw new ArgumentNullException("deviceTypeIdentity");
                  }

                  if (datasetFormatId == null)
                  {
                        throw new ArgumentNullException("datasetFormatId");
                  }

                  if (busCategory == null)
                  {
                        throw new ArgumentNullException("busCategory");
                  }

                  Identity = deviceTypeIdentity;
                  DatasetFormatId = datasetFormatId;
                  CommunicationSupport = communicationSupport;
                  _BusCategories = new List<BusCategory>() { busCategory };
                  _SupportedDatasetFormats = new List<DatasetFormatId>();
                  _DeviceIdentInfoDictionary = new Dictionary<BusCategory, IList<DeviceIdentInfo>>(BusCategoryComparer.Default);
                  _Documents = new List<Document>();
                  _StaticFunctions = new List<StaticFunctionDescription>();
                  _DeviceRoles = new List<Role>();
            }

            /// <summary>
            /// The identity information.
            /// </summary>
            public IdentityInfo Identity { get; private set; }

            /// <summary>
            /// Get the dataset format id.
            /// </summary>
            public DatasetFormatId DatasetFormatId { get; private set; }

            /// <summary>
            /// Get the communication capability information.
            /// </summary>
            public CommunicationCapability CommunicationSupport { get; private set; }

            /// <summary>
            /// Gets the supported dataset formats.
            /// </summary>
            public IEnumerable<DatasetFormatId> SupportedDatasetFormats
            {
                  get { return _SupportedDatasetFormats; }
            }

            /// <summary>
            /// Gets the bus categories.
            /// </summary>
            public IEnumerable<BusCategory> BusCategories
            {
                  get { return _BusCategories; }
            }

            /// <summary>
            /// Gets a configured documents of the device type.
            /// </summary>
            public IEnumerable<Document> Documents
            {
                  get { return _Documents; }
            }

            /// <summary>
            /// Get the static functions of the device.
            /// </summary>
            public IEnumerable<StaticFunctionDescription> StaticFunctions
            {
                  get { return _StaticFunctions; }
            }

            /// <summary>
            /// Gets all device roles of the device.
            /// </summary>
            public IEnumerable<Role> DeviceRoles
            {
                  get { return _DeviceRoles; }
            }

            public string Date { get; set; }

            public string Descriptor { get; set; }

            /// <summary>
            /// Gets all device identification information of the device type for a given bus category.
            /// </summary>
            /// <param name="busCategory">The bus category.</param>
            public IEnumerable<DeviceIdentInfo> GetDeviceIdentInfos(BusCategory busCategory)
            {
                  if (busCategory == null)
                  {
                        throw new ArgumentNullException("busCategory");
                  }

                  IList<DeviceIdentInfo> identInfos;
                  if (!_DeviceIdentInfoDictionary.TryGetValue(busCategory, out identInfos))
                  {
                        identInfos = new List<DeviceIdentInfo>();
                  }

                  return identInfos;
            }

            /// <summary>
            /// Add additional device identification information for a specific bus category.
            /// </summary>
            /// <param name="busCategory">The bus category.</param>
            /// <param name="deviceIdentInfo">The device identification info.</param>
            public void AddDeviceIdentInfo(BusCategory busCategory, DeviceIdentInfo deviceIdentInfo)
            {
                  if (busCategory == null)
                  {
                        throw new ArgumentNullException("busCategory");
                  }

                  if (deviceIdentInfo == null)
                  {
                        throw new ArgumentNullException("deviceIdentInfo");
                  }

                  IList<DeviceIdentInfo> identInfos;
                  if (_DeviceIdentInfoDictionary.TryGetValue(busCategory, out identInfos))
                  {
                        identInfos.Add(deviceIdentInfo);
                  }
                  else
                  {
                        _DeviceIdentInfoDictionary.Add(busCategory, new List<DeviceIdentInfo>() { deviceIdentInfo });
                  }
            }

            /// <summary>
            /// Add an additional bus category.
            /// </summary>
            /// <param name="busCategory">The bus category.</param>
            public void AddBusCategory(BusCategory busCategory)
            {
                  if (busCategory == null)
                  {
                        throw new ArgumentNullException("busCategory");
                  }

                  _BusCategories.Add(busCategory);
            }

            /// <summary>
            /// Add a documentation to the device type.
            /// </summary>
            /// <param name="document">The document information.</param>
            public void AddDocument(Document document)
            {
                  if (document == null)
                  {
                        throw new ArgumentNullException("document");
                  }

                  _Documents.Add(document);
            }

            /// <summary>
            /// Add an additional dataset format.
            /// </summary>
            /// <param name="datasetFormatId">The dataset format id.</param>
            public void AddSupportedDatasetFormat(DatasetFormatId datasetFormatId)
            {
                  if (datasetFormatId == null)
                  {
                        throw new ArgumentNullException("datasetFormatId");
                  }

                  _SupportedDatasetFormats.Add(datasetFormatId);
            }

            /// <summary>
            /// Add a static function
            /// </summary>
            /// <param name="staticFunction">A static function description information.</param>
            public void AddStaticFunction(StaticFunctionDescription staticFunction)
            {
                  if (staticFunction == null)
                  {
                        throw new ArgumentNullException("staticFunction");
                  }

                  _StaticFunctions.Add(staticFunction);
            }

            /// <summary>
            /// Add a device role description.
            /// </summary>
            /// <param name="deviceRole">The device role.</param>
            public void AddDeviceRole(Role deviceRole)
            {
                  if (deviceRole == null)
                  {
                        throw new ArgumentNullException("deviceRole");
                  }

                  _DeviceRoles.Add(deviceRole);
            }
      }
}
