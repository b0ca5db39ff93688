// Stand-in for the frame application (the FDT host that catalogs, creates and runs DTMs), written from what the DTMs
// and the framework in this repository expect of a frame. It does the frame's part and no more.
//
// Catalog: for each DTM it runs the DtmInfoBuilder on the DTM's root path (the folder that holds the DTM's
// DtmConfiguration.manifest and assemblies) and prints the DtmInfo, the supported device types and their
// device ident info, icons and bitmaps.

using System;
using System.IO;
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

        private static int Main()
        {
            var exeFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            var configuration = Path.GetFileName(exeFolder);
            var repositoryRoot = Path.GetFullPath(Path.Combine(exeFolder, "..", "..", "..", ".."));

            int failures = 0;
            foreach (var dtmFolder in DtmFolders)
            {
                var dtmRootPath = Path.Combine(repositoryRoot, "bin", configuration, "FDT", "DTMs", dtmFolder);
                Console.WriteLine("Catalog of the DTM in {0}", dtmRootPath);
                try
                {
                    Catalog(dtmRootPath);
                }
                catch (Exception e)
                {
                    failures++;
                    Console.WriteLine("  cataloging failed: {0}", e);
                }
                Console.WriteLine();
            }

            return failures == 0 ? 0 : 1;
        }

        private static void Catalog(string dtmRootPath)
        {
            var infoBuilder = new DtmInfoBuilder();
            infoBuilder.Init(dtmRootPath, null, new FrameTrace());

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

        // The frame's trace: the DTM's log messages of level Warning and Error are shown.
        private sealed class FrameTrace : ITrace
        {
            public void TraceEvent(TraceEventType level, string classification, string message)
            {
                if (level == TraceEventType.Error || level == TraceEventType.Warning)
                {
                    Console.WriteLine("  [trace {0}] {1}: {2}", level, classification, message);
                }
            }
        }
    }
}
