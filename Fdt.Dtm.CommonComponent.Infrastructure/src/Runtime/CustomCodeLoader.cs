/*
 * Creates the DTM's pluggable components from a manifest file in the DTM root folder. The manifest
 * comes through a lazy reference that reads the file, or uses a test instance given to the
 * constructor. Each public Create or Get method takes a class reference from the manifest, and
 * LoadAssembly resolves its assembly entry and checks the DLL's version and public key token
 * against that entry before loading it. CreateInstance then instantiates the named class and casts
 * it to the wanted interface. Any failure along that path is rethrown as the exception built by
 * ExceptionFactory.FdtOperationFailedException, naming the manifest file and the root path.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Deployment;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Runtime
{
    internal class CustomCodeLoader
    {
        /// <summary>
        /// This file name is used when no other name is passed, both by the public constructor and
        /// when the internal constructor receives null.
        /// </summary>
        public const string DefaultManifestFileName = "DtmConfiguration.manifest";

        public CustomCodeLoader(DtmLogger logger, string dtmRootPath)
            : this(logger, dtmRootPath, DefaultManifestFileName)
        {
        }

        /// <summary>
        /// Only the logger and a non-empty root path are checked here; neither the root folder nor
        /// the manifest file is touched in the constructor, so a wrong path surfaces later from a
        /// Create or Get call.
        /// </summary>
        internal CustomCodeLoader(DtmLogger logger, string dtmRootPath, string manifestFileName = null, DtmConfigurationManifest testDtmConfigurationManifest = null)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (string.IsNullOrEmpty(dtmRootPath))
            {
                throw new ArgumentNullException("dtmRootPath");
            }

            _Logger = logger;
            _DtmRootPath = dtmRootPath;
            _ManifestFileName = manifestFileName ?? DefaultManifestFileName;
            // The initializer depends on TestDtmConfigurationManifest, which is set on the next
            // line, so it must not be invoked before construction has completed.
            _DtmConfigurationManifest = new LazyReference<DtmConfigurationManifest>(LazyDtmConfigurationManifestInitializer);
            TestDtmConfigurationManifest = testDtmConfigurationManifest;
        }

        /// <summary>
        /// Every Create and Get method reads this property, so manifest problems reported by
        /// LazyDtmConfigurationManifestInitializer (a missing folder, a missing file or unreadable
        /// content) surface from those methods.
        /// </summary>
        public DtmConfigurationManifest Manifest
        {
            get { return _DtmConfigurationManifest.Value; }
        }

        public IDeviceModel CreateDeviceModel()
        {
            try
            {
                // The Manifest read, the assembly checks and the instantiation all sit inside this
                // try, so even a manifest load failure arrives wrapped a second time under the
                // device-model message.
                return CreateInstance<IDeviceModel>(Manifest.DtmDeviceModel);
            }
            catch (Exception exception)
            {
                throw ExceptionFactory.FdtOperationFailedException(
                    this,
                    _Logger,
                    exception,
                    "The DeviceModel instance could not be created. " +
                    "Please check if the correct '{0}' file exists in the DTM root path: '{1}'. " +
                    "Check if this file contains correct reference to the DeviceModel assembly and class that implements IDeviceModel interface.",
                     _ManifestFileName,
                     _DtmRootPath);
            }
        }

        public IDtmConfiguration CreateDtmConfiguration()
        {
            try
            {
                return CreateInstance<IDtmConfiguration>(Manifest.DtmConfiguration);
            }
            catch (Exception exception)
            {
                throw ExceptionFactory.FdtOperationFailedException(
                    this,
                    _Logger,
                    exception,
                    "The DtmConfiguration instance could not be created. " +
                    "Please check if the correct '{0}' file exists at the DTM root path: '{1}'. " +
                    "Check if this file contains correct reference to the DtmConfiguration assembly and class that implements IDtmConfiguration interface.",
                     _ManifestFileName,
                     _DtmRootPath);
            }
        }

        /// <summary>
        /// Loads the same assembly that CreateDtmConfiguration instantiates from, with the same
        /// version and token checks, but creates no class; the out file name is not needed here.
        /// </summary>
        public Assembly GetDtmConfigurationAssembly()
        {
            try
            {
                string assemblyFileName;
                var assembly = LoadAssembly(Manifest.DtmConfiguration, out assemblyFileName);
                return assembly;
            }
            catch (Exception exception)
            {
                throw ExceptionFactory.FdtOperationFailedException(
                    this,
                    _Logger,
                    exception,
                    "The DtmConfiguration assembly could not be loaded. " +
                    "Please check if the correct '{0}' file exists at the DTM root path: '{1}'. " +
                    "Check if this file contains correct reference to the DtmConfiguration assembly and class that implements IDtmConfiguration interface.",
                     _ManifestFileName,
                     _DtmRootPath);
            }
        }

        /// <summary>
        /// Errors are already wrapped by GetDtmConfigurationAssembly; the returned version belongs
        /// to an assembly that passed the version check against its manifest entry.
        /// </summary>
        public Version GetDtmConfigurationAssemblyVersion()
        {
            var assembly = GetDtmConfigurationAssembly();
            return assembly.GetName().Version;
        }

        public IDtmStaticFunction2 CreateStaticFunctionProvider()
        {
            try
            {
                // DtmStaticFunctionProvider is optional in the manifest; when it is absent the
                // null reference makes LoadAssembly throw, which ends as the operation-failed
                // exception below.
                return CreateInstance<IDtmStaticFunction2>(Manifest.DtmStaticFunctionProvider);
            }
            catch (Exception exception)
            {
                throw ExceptionFactory.FdtOperationFailedException(
                    this,
                    _Logger,
                    exception,
                    "The StaticFunction2Provider instance could not be created. " +
                    "Please check if the correct '{0}' file exists at the DTM root path: '{1}'. " +
                    "Check if this file contains correct reference to the StaticFunction2Provider assembly and class that implements IDtmStaticFunction2 interface.",
                     _ManifestFileName,
                     _DtmRootPath);
            }
        }

        public IUserInterfaceFunction CreateGuiFunction(int functionId)
        {
            DtmFunctionReference functionReference = null;
            // Here Manifest is read outside any try, so a manifest load failure propagates as it
            // is rather than as a UiFunction error. A missing DtmFunctions list makes every id
            // count as not found. The first matching entry wins: with entries listing ids [1, 2]
            // and [2, 3], id 2 resolves to the first entry.
            if (Manifest.DtmFunctions != null)
                functionReference = Manifest.DtmFunctions.FirstOrDefault(entry => entry.Identifiers.Contains(functionId));

            if (functionReference == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(
                    this,
                    _Logger,
                    "The UiFunction instance for function with id={0} could not be created. " +
                    "The function id was not found in '{1}' file at the DTM root path: '{2}'. " +
                    "Check if this file contains correct reference to the user interface assembly and class for function id={0}.",
                     functionId,
                     _ManifestFileName,
                     _DtmRootPath);
            }

            try
            {
                return CreateInstance<IUserInterfaceFunction>(functionReference);
            }
            catch (Exception exception)
            {
                throw ExceptionFactory.FdtOperationFailedException(
                    this,
                    _Logger,
                    exception,
                    "The UiFunction instance for function with id={0} could not be created. " +
                    "The function id was found in '{1}' file at the DTM root path: '{2}'. " +
                    "Check if this file contains correct reference to the user interface assembly and class for function id={0}.",
                     functionId,
                     _ManifestFileName,
                     _DtmRootPath);
            }
        }

        /// <summary>
        /// Resolves a class reference to a loaded assembly in two stages: first the manifest data
        /// is validated, then the file on disk is checked against it. Both stages turn any error
        /// into an InvalidOperationException that keeps the original as its inner exception.
        /// </summary>
        private Assembly LoadAssembly(DtmClassReference classReference, out string assemblyFileName)
        {
            if (classReference == null)
            {
                throw ExceptionFactory.InvalidOperationException(
                    "The AssemblyInfo and ClassName are not specified.");
            }

            AssemblyInfo assemblyInfo;
            // Errors thrown inside this block, including any from Manifest and Verify, are
            // rewrapped under one generic message; the specific reason is kept only in the inner
            // exception.
            try
            {
                if (string.IsNullOrEmpty(classReference.ClassName))
                {
                    throw ExceptionFactory.InvalidOperationException(
                        "The ClassName is not specified.");
                }

                if (string.IsNullOrEmpty(classReference.AssemblyName))
                {
                    throw ExceptionFactory.InvalidOperationException(
                        "The AssemblyName is not specified.");
                }

                if (Manifest.DtmAssemblies == null)
                {
                    throw ExceptionFactory.InvalidOperationException(
                        "The DtmAssemblies dictionary is null.");
                }

                // The reference's AssemblyName is a key into DtmAssemblies, not a file name; the
                // file name comes from the Name of the entry found here.
                if (!Manifest.DtmAssemblies.TryGetValue(classReference.AssemblyName, out assemblyInfo))
                {
                    throw ExceptionFactory.InvalidOperationException(
                        "Cannot find the '{0}' assembly in the DtmAssemblies dictionary.",
                        classReference.AssemblyName);
                }

                assemblyInfo.Verify();
            }
            catch (Exception exc)
            {
                throw ExceptionFactory.InvalidOperationException(
                    exc,
                    "The AssemblyInfo or ClassName are incorrect specified.");
            }

            // The file is expected directly in the root folder as the entry's Name plus ".dll";
            // for example Name "Device.Ui" gives Device.Ui.dll under the root path.
            assemblyFileName = assemblyInfo.Name + ".dll";
            var publicKeyToken = assemblyInfo.PublicKeyToken;
            var version = assemblyInfo.Version;
            var assemblyFilePath = Path.Combine(_DtmRootPath, assemblyFileName);

            Assembly assembly;
            try
            {
                // AssemblyName.GetAssemblyName reads the identity from the file without loading it
                // into the application domain, so a mismatching DLL is refused before it is
                // loaded.
                var assemblyName = AssemblyName.GetAssemblyName(assemblyFilePath);
                var loadedVersion = assemblyName.Version;
                // Builds the token as lowercase hex with two digits per byte, the same format the
                // GetPublicKeyTokenString extension produces.
                var loadedToken = assemblyName.GetPublicKeyToken().Aggregate(new StringBuilder(), (tokenBuilber, keyByte) => tokenBuilber.AppendFormat("{0:x2}", keyByte), tokenBuilber => tokenBuilber.ToString());

                if (loadedVersion != version)
                {
                    throw ExceptionFactory.FileLoadException(
                        "The loaded assembly version is '{0}' but '{1}' was expected.",
                         loadedVersion,
                         version);
                }

                // The token comparison ignores case, so a manifest token written in uppercase hex
                // still matches the lowercase string built above.
                if (string.Compare(loadedToken, publicKeyToken, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    throw ExceptionFactory.FileLoadException(
                        "The loaded assembly public key token is '{0}' but '{1}' was expected.",
                         loadedToken,
                         publicKeyToken);
                }

                // Loading happens only after both checks have passed, and from the same path that
                // was checked.
                assembly = Assembly.LoadFrom(assemblyFilePath);
            }
            catch (Exception exc)
            {
                throw ExceptionFactory.InvalidOperationException(
                    exc,
                    "Cannot load the '{0}' assembly.",
                    assemblyFileName);
            }

            return assembly;
        }

        /// <summary>
        /// Assembly.CreateInstance uses the class's public parameterless constructor and returns
        /// null when the class name is not found, hence the null check. A class that exists but
        /// does not implement T fails the cast with InvalidCastException, which the catch turns
        /// into the same cannot-create error.
        /// </summary>
        private T CreateInstance<T>(DtmClassReference classReference) where T : class
        {
            string assemblyFileName;
            var assembly = LoadAssembly(classReference, out assemblyFileName);

            var className = classReference.ClassName;
            T instance;

            try
            {
                instance = (T)assembly.CreateInstance(className);
                if (instance == null)
                {
                    throw ExceptionFactory.InvalidOperationException(
                        "Specified class name was not found: {0}", className);
                }
            }
            catch (Exception exc)
            {
                throw ExceptionFactory.InvalidOperationException(
                    exc,
                    "Cannot create '{0}' class instance from the '{1}' assembly.",
                    className,
                    assemblyFileName);
            }

            return instance;
        }

        /// <summary>
        /// A test instance short-circuits all file access and is returned as it is.
        /// </summary>
        private DtmConfigurationManifest LazyDtmConfigurationManifestInitializer()
        {
            DtmConfigurationManifest manifest = null;

            if (TestDtmConfigurationManifest != null)
            {
                _Logger.LogInfo(this, "DtmConfigurationManifest initialized with a test instance.");
                manifest = TestDtmConfigurationManifest;
                return manifest;
            }
            
            // The folder and the file are checked separately so that the error says which of the
            // two is missing.
            if (!Directory.Exists(_DtmRootPath))
            {
                throw ExceptionFactory.FdtOperationFailedException(
                    this,
                    _Logger,
                    "Cannot load the '{0}' file. " +
                    "The DTM root path provided by FrameApplication was not found: '{1}'.",
                    _ManifestFileName,
                    _DtmRootPath);
            }

            var manifestPath = Path.Combine(_DtmRootPath, _ManifestFileName);
            if (!File.Exists(manifestPath))
            {
                throw ExceptionFactory.FdtOperationFailedException(
                    this,
                    _Logger,
                    "Cannot load the '{0}' file. " +
                    "The file doesn't exist at the DTM root path: '{1}'.",
                    _ManifestFileName,
                    _DtmRootPath);
            }

            // DataContractSerializer rejects content that lacks any member marked IsRequired; that
            // error and any read error are rethrown with the original exception inside.
            var dataContractSerializer = new DataContractSerializer(typeof(DtmConfigurationManifest));
            try
            {
                using (var rdr = File.OpenRead(manifestPath))
                {
                    manifest = (DtmConfigurationManifest)dataContractSerializer.ReadObject(rdr);
                }
            }
            catch (Exception exc)
            {
                throw ExceptionFactory.FdtOperationFailedException(
                    this,
                    _Logger,
                    exc,
                    "Cannot deserialize the '{0}' file located at the DTM root path: '{1}'.",
                    _ManifestFileName,
                    _DtmRootPath);
            }

            return manifest;
        }

        /// <summary>
        /// Set only by the constructor; when it is not null, the manifest file is never read.
        /// </summary>
        internal DtmConfigurationManifest TestDtmConfigurationManifest { get; private set; }

        private readonly DtmLogger _Logger;
        private readonly string _DtmRootPath;
        private readonly LazyReference<DtmConfigurationManifest> _DtmConfigurationManifest;
        private readonly string _ManifestFileName;
    }
}
