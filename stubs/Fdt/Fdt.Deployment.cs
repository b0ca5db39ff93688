// Stand-in for the FDT standard types of the namespace Fdt.Deployment, written from their callers in this repository
// (AssemblyInfo: Infrastructure Runtime/DtmConfigurationManifest.cs and CustomCodeLoader.cs, InfoBuilder DtmInformationProvider.cs and
// DtmAssemblyInformationProvider.cs; UiControlType and HardwarePlatform: the attributes in Contract Configuration and their
// uses on the UI function classes of both DTMs' UserInterface).

using System;
using System.Runtime.Serialization;

namespace Fdt.Deployment
{
    // A value of the manifest's DtmAssemblies dictionary, so it is read and written by the DataContractSerializer.
    // The Supported* values are only copied from one AssemblyInfo to another.
    [DataContract]
    public class AssemblyInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string PublicKeyToken { get; set; }

        [DataMember]
        public Version Version { get; set; }

        [DataMember]
        public string SupportedCLRVersions { get; set; }

        [DataMember]
        public string SupportedHardwarePlattform { get; set; }

        [DataMember]
        public string SupportedTargetPlatform { get; set; }

        public void Verify()
        {
        }

        public AssemblyInfo Clone()
        {
            return (AssemblyInfo)MemberwiseClone();
        }
    }

    public enum UiControlType
    {
        Wpf
    }

    public enum HardwarePlatform
    {
    }
}
