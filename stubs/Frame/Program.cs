// Stand-in for the frame application (the FDT host that catalogs, creates and runs DTMs), written from what the DTMs
// and the framework in this repository expect of a frame. It does the frame's part and no more.
//
// Catalog: for each DTM it runs the DtmInfoBuilder on the DTM's root path (the folder that holds the DTM's
// DtmConfiguration.manifest and assemblies) and prints the DtmInfo, the supported device types and their
// device ident info, icons and bitmaps.
//
// Online (with the serial port path as its argument, FrameTopology.cs): it creates DtmMain for the comm DTM and the
// device DTM (HostedDtm), adds the device DTM to the comm DTM's channel, gives the port to the comm DTM as its
// settings screen does (SetComPortRequestMessage), enables communication on both, handing the device DTM the proxy of
// the comm DTM's channel (the device DTM goes online with its device type check), prints what they report, goes
// offline and releases both. What a DTM shows (message boxes, progress) is printed (FrameApplication.cs).

using System;
using System.IO;
using System.Linq;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.InfoBuilder;
using Fdt.Frame;

namespace Frame
{
    internal static class Program
    {
        // The DTM root paths below FDT/DTMs, where the DTMs are built to (bin/<configuration>/FDT/DTMs/<vendor>/<DTM> at
        // the top of the repository), in the same configuration (Debug/Release) as this program.
        private static readonly string[] DtmFolders =
        {
            "Altatec/CommDtm",
            "Altatec/DeviceDtm",
        };

        private static int Main(string[] args)
        {
            var exeFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            var configuration = Path.GetFileName(exeFolder);
            var repositoryRoot = Path.GetFullPath(Path.Combine(exeFolder, "..", "..", "..", ".."));

            int failures = 0;
            var types = new FdtList<TypeInfo>[DtmFolders.Length];
            var dtmRootPaths = new string[DtmFolders.Length];
            for (int i = 0; i < DtmFolders.Length; i++)
            {
                dtmRootPaths[i] = Path.Combine(repositoryRoot, "bin", configuration, "FDT", "DTMs", DtmFolders[i]);
                Console.WriteLine("Catalog of the DTM in {0}", dtmRootPaths[i]);
                try
                {
                    types[i] = Catalog(dtmRootPaths[i]);
                }
                catch (Exception e)
                {
                    failures++;
                    Console.WriteLine("  cataloging failed: {0}", e);
                }
                Console.WriteLine();
            }

            if (args.Length == 0)
            {
                Console.WriteLine("No serial port given (Frame.exe PORT): the DTMs are not taken online.");
                return failures == 0 ? 0 : 1;
            }
            if (failures != 0)
            {
                return 1;
            }

            try
            {
                return Online(args[0], dtmRootPaths[0], types[0].Single(), dtmRootPaths[1], types[1].Single()) ? 0 : 1;
            }
            catch (Exception e)
            {
                Console.WriteLine("The frame failed: {0}", e);
                return 1;
            }
        }

        private static bool Online(string port, string commDtmRootPath, TypeInfo commDtmType, string deviceDtmRootPath, TypeInfo deviceDtmType)
        {
            var topology = new FrameTopology(new FrameApplication(), commDtmRootPath, commDtmType, deviceDtmRootPath, deviceDtmType);
            try
            {
                topology.SetComPort(port);
                bool online = topology.GoOnline();
                topology.GoOffline();
                return online;
            }
            finally
            {
                topology.Release();
            }
        }

        private static FdtList<TypeInfo> Catalog(string dtmRootPath)
        {
            var infoBuilder = new DtmInfoBuilder();
            infoBuilder.Init(dtmRootPath, null, new FrameApplication());

            // Disposed only after Init has succeeded: the InfoBuilder accepts Dispose in its Initialized state only.
            using (infoBuilder)
            {
                DtmInfo dtmInfo = infoBuilder.GetDtmInfo();
                Console.WriteLine("  DTM: {0} ({1}), id {2:B}, version {3}, FDT {4}", dtmInfo.Name, dtmInfo.Vendor, dtmInfo.Id, dtmInfo.Version, dtmInfo.FdtVersion);
                Console.WriteLine("  DTM class: {0} in {1} {2}", dtmInfo.ClassReference.ClassName, dtmInfo.ClassReference.Assembly.Name, dtmInfo.ClassReference.Assembly.Version);

                FdtList<TypeInfo> types = infoBuilder.EndGetSupportedTypes(infoBuilder.BeginGetSupportedTypes((progress, state) => { }, null, null));
                foreach (var type in types)
                {
                    Console.WriteLine("  device type: {0} ({1}), id {2:B}, revision {3}", type.ProductName, type.ProductManufacturerName, type.Id, type.ProductRevision);
                    Console.WriteLine("    category {0}, communication {1}", type.DtmCategory, type.CommunicationSupport);
                    foreach (var busCategory in type.BusCategories)
                    {
                        var identInfos = infoBuilder.GetDeviceIdentInfo(type.Id, busCategory);
                        Console.WriteLine("    bus category {0} {1} ({2:B}): {3} device ident info(s)", busCategory.ProtocolName, busCategory.CommunicationType, busCategory.ProtocolId, identInfos.Count);
                    }
                    foreach (var icon in type.Icons ?? new FdtList<FdtIconInfo>())
                    {
                        var image = infoBuilder.GetFdtIcon(icon.Id);
                        Console.WriteLine("    icon {0}: {1}x{2}", icon.Id, image.Width, image.Height);
                    }
                    foreach (var bitmap in type.Bitmaps ?? new FdtList<FdtBitmapInfo>())
                    {
                        var image = infoBuilder.GetFdtBitmap(bitmap.Id);
                        Console.WriteLine("    bitmap {0}: {1}x{2}", bitmap.Id, image.Width, image.Height);
                    }
                }

                Console.WriteLine("  static functions: {0}", infoBuilder.StaticFunctions == null ? "none" : "offered");

                IDtmAssemblyInfo assemblyInfo = ((IDtmInfoBuilder2)infoBuilder).DtmAssemblyInfo;
                Console.WriteLine("  core assemblies: {0}", Names(assemblyInfo.GetCoreAssemblies()));
                Console.WriteLine("  user interface assemblies: {0}", Names(assemblyInfo.GetUserInterfaceAssemblies()));
                return types;
            }
        }

        private static string Names(FdtList<Fdt.Deployment.AssemblyInfo> assemblies)
        {
            if (assemblies == null)
            {
                return "none";
            }

            var names = new string[assemblies.Count];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = assemblies[i].Name + " " + assemblies[i].Version;
            }
            return string.Join(", ", names);
        }
    }
}
