/*
 * Checks what a frame learns from DtmInfoBuilder before it creates a DTM. Each test locates a
 * built DTM root path from the test assembly's folder, initializes the builder on it, and reads
 * the DTM identity and its supported types. A hand-written IDtmConfiguration serves two tests.
 * DtmConfigurationCache must refuse its communication type because that type offers no Supported
 * bus. A DtmInfoBuilder built on that configuration with a counting resource loader shows that
 * Dispose releases the loader and Init does not.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.InfoBuilder;
using Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Frame;
using Xunit;

namespace Fdt.Dtm.CommonComponent.Tests
{
    /// <summary>Cataloging a DTM: what a frame asks the DtmInfoBuilder before it creates the DTM.</summary>
    public class CatalogTests
    {
        /// <summary>
        /// Drops every trace event, so Init gets a working ITrace that writes nothing.
        /// </summary>
        private sealed class NoTrace : ITrace
        {
            public void TraceEvent(TraceEventType level, string classification, string message)
            {
            }
        }

        /// <summary>The DTM root path that the build gives a DTM: bin/&lt;configuration&gt;/FDT/DTMs/&lt;vendor&gt;/&lt;DTM&gt;.</summary>
        private static string DtmRootPath(string dtm)
        {
            // The last segment of this folder is reused below under bin, so the test reads DTMs
            // built in the same configuration; a test folder ending in Debug gives
            // bin/Debug/FDT/DTMs/….
            var testFolder = Path.GetDirectoryName(typeof(CatalogTests).Assembly.Location);
            var root = new DirectoryInfo(testFolder);
            // Walks up one parent at a time until the folder holding DtmCommonComponents.slnx is
            // reached; if no ancestor holds it, Parent ends up null and the loop stops with an
            // exception.
            while (!File.Exists(Path.Combine(root.FullName, "DtmCommonComponents.slnx")))
            {
                root = root.Parent;
            }
            return Path.Combine(root.FullName, "bin", Path.GetFileName(testFolder), "FDT", "DTMs", "Altatec", dtm);
        }

        /// <summary>
        /// Two rows: the communication DTM must offer its bus as Supported, and the device DTM must
        /// require it.
        /// </summary>
        [Theory]
        [InlineData("CommDtm", "72B83E2D-01FD-4699-9451-B2A535A499F1", "7B7087B6-387D-4E77-9600-5D2D5D38C5C3", DtmCategory.Communication, BusCategory.CategoryType.Supported)]
        [InlineData("DeviceDtm", "3CE8DCA2-1A36-43F5-8312-BE5ACC7D4442", "60029636-B293-4769-89F3-F8AE196BF3C0", DtmCategory.Device, BusCategory.CategoryType.Required)]
        public void CatalogingADtmYieldsItsIdentityAndItsOneDeviceType(string dtm, string dtmId, string typeId, DtmCategory category, BusCategory.CategoryType busCategoryType)
        {
            var infoBuilder = new DtmInfoBuilder();
            // Init loads the DTM from its root path before the using block, so disposal at the end
            // of the block releases what the builder loaded.
            infoBuilder.Init(DtmRootPath(dtm), null, new NoTrace());
            using (infoBuilder)
            {
                Assert.Equal(new Guid(dtmId), infoBuilder.GetDtmInfo().Id);

                // Supported types come through the Begin/End pair, and the progress callback
                // ignores progress; Assert.Single fails unless exactly one type is cataloged.
                var type = Assert.Single(infoBuilder.EndGetSupportedTypes(infoBuilder.BeginGetSupportedTypes((progress, state) => { }, null, null)));
                Assert.Equal(new Guid(typeId), type.Id);
                Assert.Equal(category, type.DtmCategory);
                var busCategory = Assert.Single(type.BusCategories);
                // Each DTM's single bus category is the TELRALOR FSK protocol; only its
                // communication type differs between the rows.
                Assert.Equal(Fdt.Telralor.TelralorFskInfo.ProtocolId, busCategory.ProtocolId);
                Assert.Equal(busCategoryType, busCategory.CommunicationType);
            }
        }

        /// <summary>A communication DTM whose one type offers no bus (its TELRALOR category is Required).</summary>
        private sealed class CommunicationTypeWithoutSupportedBus : IDtmConfiguration
        {
            public IdentityInfo DtmIdentity
            {
                get { return new IdentityInfo("{11111111-1111-1111-1111-111111111111}", "Broken", "Test"); }
            }

            public IEnumerable<CompatibleDatasetFormat> CompatibleDatasetFormats
            {
                get { return new List<CompatibleDatasetFormat>(); }
            }

            /// <summary>
            /// Ignores the identifier and returns the first type, which is also the only one.
            /// </summary>
            public TypeConfiguration GetDeviceType(Guid identifier)
            {
                return GetDeviceTypes(null).First();
            }

            /// <summary>
            /// The type is declared Communication but carries a Required bus category, the
            /// combination the cache must refuse; the list is rebuilt on every call.
            /// </summary>
            public IEnumerable<TypeConfiguration> GetDeviceTypes(ProgressCallback progressCallback)
            {
                return new List<TypeConfiguration>
                {
                    new DeviceTypeConfiguration(
                        DeviceTypeCategory.Communication,
                        new IdentityInfo("{22222222-2222-2222-2222-222222222222}", "Broken type", "Test"),
                        new DatasetFormatId("{33333333-3333-3333-3333-333333333333}"),
                        Fdt.Telralor.TelralorFskInfo.CreateBusCategory(BusCategory.CategoryType.Required),
                        CommunicationCapability.ActiveDevice,
                        new DeviceClassification(DeviceClassification.ClassificationId.PLC)),
                };
            }

            /// <summary>
            /// Nothing to set up: this configuration uses neither root path, settings nor logger.
            /// </summary>
            public void Initialize(string dtmRootPath, IDtmCustomSettings customSettings, IDtmLogger dtmLogger)
            {
            }
        }

        [Fact]
        public void TheCacheRejectsACommunicationTypeWithoutASupportedBusCategory()
        {
            // Constructing the cache must not throw, because it runs outside Assert.Throws; the
            // check has to happen once device types are requested.
            var cache = new DtmConfigurationCache(new DtmLogger(), new CommunicationTypeWithoutSupportedBus(), new Version(1, 0, 0, 0));

            var exception = Assert.Throws<FdtOperationFailedException>(() => cache.GetDeviceTypes((progress, state) => { }));
            // Only this fragment of the message is matched, so the surrounding wording may change
            // without breaking the test.
            Assert.Contains("for Communication DeviceType implementation", exception.Message);
        }

        /// <summary>A resource loader that counts how often it is released.</summary>
        private sealed class ReleaseCountingResourceLoader : IDtmResourceLoader
        {
            /// <summary>
            /// A public field, so the test reads the count of Dispose calls directly.
            /// </summary>
            public int Released;

            /// <summary>
            /// Validation and lookups do nothing or return null or empty arrays, so only Dispose
            /// leaves a trace.
            /// </summary>
            public void ValidateDtmResources(IEnumerable<Fdt.TypeInfo> typeInfos) { }
            public System.Drawing.Bitmap GetBitmap(string bitmapIdentifier) { return null; }
            public System.Drawing.Icon GetIcon(string iconIdentifier) { return null; }
            public IEnumerable<FdtIconInfo> GetFdtIconInfos(Guid deviceTypeId) { return new FdtIconInfo[0]; }
            public IEnumerable<FdtBitmapInfo> GetFdtBitmapInfos(Guid deviceTypeId) { return new FdtBitmapInfo[0]; }
            public void Dispose() { Released++; }
        }

        /// <summary>The builder releases the resources it loaded for the frame when it is disposed, not when it is initialized.</summary>
        [Fact]
        public void DisposingTheBuilderReleasesTheResourcesItLoadedAndInitializingItDoesNot()
        {
            var resources = new ReleaseCountingResourceLoader();
            // This constructor takes the resource loader directly, so the test can watch its
            // Dispose; the configuration is the one the cache rejects, while Init still reads the
            // DeviceDtm root path.
            var infoBuilder = new DtmInfoBuilder(null, null, new CommunicationTypeWithoutSupportedBus(), new Version(1, 0, 0, 0), resources);
            infoBuilder.Init(DtmRootPath("DeviceDtm"), null, new NoTrace());
            // Asks for a bitmap so the builder has used the loader before the count is checked;
            // the counting loader answers null.
            infoBuilder.GetFdtBitmap("Bitmap");
            Assert.Equal(0, resources.Released);

            // Exactly one release must happen here; a second Dispose on the loader would show as
            // 2.
            infoBuilder.Dispose();
            Assert.Equal(1, resources.Released);
        }
    }
}
