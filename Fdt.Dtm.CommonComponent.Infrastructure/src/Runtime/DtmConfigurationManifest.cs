/*
 * Data contract for the manifest XML. It names the classes that provide the device model, the
 * configuration, the optional static functions and the optional UI functions, and records the
 * expected version and public key token of the assemblies behind them. DtmAssemblies maps the
 * AssemblyName used in each class reference to its AssemblyInfo entry. Each type implements
 * IExtensibleDataObject, so elements it does not know are kept during a read and written back on a
 * write.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fdt.Deployment;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Runtime
{
    [DataContract]
    public class DtmConfigurationManifest : IExtensibleDataObject
    {
        public const int CurrentManifestVersion = 2;

        /// <summary>
        /// DataContractSerializer does not run this constructor when reading, so the default of 2
        /// applies only to manifests created in code; a manifest that is read must contain the
        /// required ManifestVersion itself.
        /// </summary>
        public DtmConfigurationManifest()
        {
            ManifestVersion = CurrentManifestVersion;
        }

        [DataMember(IsRequired = true, Order = 1)]
        public int ManifestVersion {
            get; private set;
        }

        [DataMember(IsRequired = true, Order = 2)]
        public DtmClassReference DtmDeviceModel {
            get; set;
        }

        [DataMember(IsRequired = true, Order = 3)]
        public DtmClassReference DtmConfiguration {
            get; set;
        }

        [DataMember(IsRequired = false, Order = 4)]
        public DtmClassReference DtmStaticFunctionProvider {
            get; set;
        }

        [DataMember(IsRequired = false, Order = 5)]
        public List<DtmFunctionReference> DtmFunctions {
            get; set;
        }

        [DataMember(IsRequired = true, Order = 6)]
        public Dictionary<string, AssemblyInfo> DtmAssemblies {
            get; set;
        }

        /// <summary>
        /// Optional; when the element is absent the value stays 0.
        /// </summary>
        [DataMember(IsRequired = false, Order = 7)]
        public int DeadlockDetectionTimeout {
            get; set;
        }

        ExtensionDataObject IExtensibleDataObject.ExtensionData {
            get; set;
        }
    }

    [DataContract]
    public class DtmClassReference : IExtensibleDataObject
    {
        [DataMember(IsRequired = true, Order = 1)]
        public string ClassName {
            get; set;
        }

        [DataMember(IsRequired = true, Order = 2)]
        public string AssemblyName {
            get; set;
        }

        ExtensionDataObject IExtensibleDataObject.ExtensionData {
            get; set;
        }
    }

    [DataContract]
    public class DtmFunctionReference : DtmClassReference, IExtensibleDataObject
    {
        /// <summary>
        /// Order 3 continues after the inherited ClassName and AssemblyName; one UI class can serve
        /// several function ids.
        /// </summary>
        [DataMember(IsRequired = true, Order = 3)]
        public List<int> Identifiers {
            get; set;
        }

        ExtensionDataObject IExtensibleDataObject.ExtensionData {
            get; set;
        }
    }
}
