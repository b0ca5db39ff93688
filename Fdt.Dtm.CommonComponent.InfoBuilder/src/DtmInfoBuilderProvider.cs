/*
 * Loads the driver's custom code and builds the two providers that answer information and assembly
 * queries, running as the action of the Initialize transition. Arguments are checked first, and
 * then the logger is bound to the root path and trace. Next the information provider is created
 * and its configuration loaded eagerly, and last the assembly provider is built from that
 * provider's manifest.
 */
namespace Fdt.Dtm.CommonComponent.InfoBuilder
{
    using System;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Infrastructure;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
    using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
    using Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader;

    /// <summary>
    /// This class provides the Information information of a DTM.
    /// </summary>
    public sealed partial class DtmInfoBuilder : IDisposable
    {
        /// <summary>
        /// Both stay null until InitializeCore reaches the step that creates them.
        /// </summary>
        private DtmInformationProvider _DtmInformationProvider;
        private DtmAssemblyInformationProvider _DtmAssemblyInformationProvider;

        private void InitializeCore(string dtmRootPath, string dtmInitData, Fdt.Frame.ITrace trace)
        {
            // A null or empty root path and a null trace are rejected before the logger is
            // initialized, so these errors are raised through the logger as set up in the
            // constructor.
            if (string.IsNullOrEmpty(dtmRootPath))
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The parameter \"dtmRootPath\" cannot be null.");
            }

            if (trace == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The parameter \"trace\" cannot be null.");
            }

            // Configure logging
            _Logger.Initialize(DtmLoggerInstanceType.InfoBuilder, Guid.NewGuid(), dtmRootPath, trace);

            DtmCustomSettings dtmCustomSettings = new DtmCustomSettings(dtmInitData);
            CustomCodeLoader dtmCodeLoader = new CustomCodeLoader(_Logger, dtmRootPath, _ManifestFileName, TestDtmConfigurationManifest);

            // Create a new instance of the DtmInformationProvider. This process includes loading the CustomCode,
            // so any problems regarding the CustomCode will be encountered here.
            _DtmInformationProvider = new DtmInformationProvider(_Logger, dtmRootPath, dtmCustomSettings, dtmCodeLoader, TestDtmConfiguration, TestConfigurationAssemblyVersion, TestDtmResourceLoader);

            // Force early initialization of the DTM Configuration. This allows us to catch problems
            // the moment the DTM is initialized and not only when information is requested.
            _DtmInformationProvider.ForceDtmConfigurationInitialization();

            // Must come last: it needs the manifest that the information provider loaded.
            _DtmAssemblyInformationProvider = new DtmAssemblyInformationProvider(_Logger, dtmRootPath, _DtmInformationProvider.DtmManifest);
        }
    }
}
