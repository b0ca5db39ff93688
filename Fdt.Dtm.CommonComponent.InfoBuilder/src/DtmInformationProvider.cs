/*
 * Builds the FDT-facing description of a DTM from three sources: the manifest held by a
 * CustomCodeLoader, a configuration cache and a resource loader. The description covers its
 * DtmInfo, supported type infos, device identification lists, static function info, icons and
 * bitmaps. The configuration cache and resource loader are created on first use, from custom code
 * or from instances injected by tests. Creating the resource loader reads the configuration's
 * custom resources, so any resource or type query builds the configuration first. Class references
 * handed out for the DTM and static function providers name the Core assembly but copy their
 * runtime platform data from the custom code assembly listed in the manifest. Dispose releases the
 * resource loader only if it was ever created.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Fdt;
using Fdt.Datatypes;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader;
using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.InfoBuilder {

   /// <summary>
   /// The <see cref="DtmInformationProvider"/> controls the information reading and building
   /// from DtmConfiguration.manifest and resources.
   /// </summary>
   internal sealed class DtmInformationProvider : IDisposable {

      /// <summary>
      /// Assembly simple name written into every DynamicClassReference this class builds; the class
      /// name constants below are full type names resolved inside that assembly.
      /// </summary>
      private const string CoreAssemblyName = "Fdt.Dtm.CommonComponent.Core";
      /// <summary>
      /// Class name of the reference returned inside DtmInfo by GetDtmInfo.
      /// </summary>
      private const string DtmClassName  = "Fdt.Dtm.CommonComponent.Core.DtmMain";
      private const string StaticFunctionProviderClassName  = "Fdt.Dtm.CommonComponent.Core.StaticFunctions.StaticFunctionProvider";
      /// <summary>
      /// Class name of the reference returned by GetStaticFunctions2.
      /// </summary>
      private const string StaticFunction2ProviderClassName = "Fdt.Dtm.CommonComponent.Core.StaticFunctions2.StaticFunction2Provider";

      /// <summary>
      /// Reported through FdtVersion and placed into every DtmInfo built by GetDtmInfo.
      /// </summary>
      private static readonly Version FdtVersionValue = new Version(2, 1);

      /// <summary>
      /// True exactly when a test IDtmConfiguration was passed; both lazy initializers then return
      /// test-backed objects instead of loading custom code.
      /// </summary>
      private readonly bool _IsComponentTestActivated;

      #region Internal fields

      private readonly DtmLogger _Logger;

      private readonly string _DtmRootPath;
      private readonly IDtmCustomSettings _DtmCustomSettings;

      /// <summary>
      /// Supplies the manifest with its class and assembly entries, and creates the custom
      /// configuration and its assembly.
      /// </summary>
      private readonly CustomCodeLoader _CustomCodeLoader;

      /// <summary>
      /// Built by LazyDtmConfigurationCacheInitializer on the first read of DtmConfiguration.
      /// </summary>
      private readonly LazyReference<DtmConfigurationCache> _DtmConfiguration;

      /// <summary>
      /// Built by LazyDtmResourceLoaderInitializer on the first read of DtmResourceLoader;
      /// IsValueCreated lets Dispose avoid building it.
      /// </summary>
      private readonly LazyReference<IDtmResourceLoader> _DtmResourceLoader;

      #endregion

      #region Constructor...

      /// <summary>
      /// Initializes a new instance of the <see cref="DtmInformationProvider"/> class.
      /// </summary>
      /// <param name="logger">The logger to be used for log operation.</param>
      /// <param name="dtmRootPath">The DTM installation root path.</param>
      /// <param name="dtmCustomSettings">The custom DTM settings containing application paths for read/write operation.</param>
      /// <param name="customCodeLoader">The custom code loader.</param>
      /// <param name="testDtmConfiguration">An optional <see cref="IDtmConfiguration"/> implementation set by tests.</param>
      /// <param name="testConfigurationAssemblyVersion">The <see cref="Version"/> of the test implementation of the <see cref="IDtmConfiguration"/>.</param>
      /// <param name="testDtmResourceLoader">An optional <see cref="IDtmResourceLoader"/> implementation set by tests.</param>
      public DtmInformationProvider(DtmLogger logger, string dtmRootPath, IDtmCustomSettings dtmCustomSettings, CustomCodeLoader customCodeLoader, IDtmConfiguration testDtmConfiguration=null, Version testConfigurationAssemblyVersion = null, IDtmResourceLoader testDtmResourceLoader=null) {

         TestDtmConfiguration = testDtmConfiguration;
         TestConfigurationAssemblyVersion = testConfigurationAssemblyVersion;
         TestDtmResourceLoader = testDtmResourceLoader;

         _IsComponentTestActivated = testDtmConfiguration != null;

         if (logger == null) {
            throw new ArgumentNullException("logger");
         }

         if (dtmRootPath == null) {
            throw new ArgumentNullException("dtmRootPath");
         }

         // Only the exact empty string is rejected; a whitespace-only path passes this check.
         if (dtmRootPath == string.Empty) {
            throw new ArgumentException("The argument cannot be an empty string.", "dtmRootPath");
         }

         if (dtmCustomSettings == null) {
            throw new ArgumentNullException("dtmCustomSettings");
         }

         if (customCodeLoader == null) {
            throw new ArgumentNullException("customCodeLoader");
         }

         _Logger = logger;
         _DtmRootPath = dtmRootPath;
         _DtmCustomSettings = dtmCustomSettings;
         _CustomCodeLoader = customCodeLoader;

         // The initializers are only handed over here, so constructing the provider loads no
         // custom code or resources.
         _DtmConfiguration = new LazyReference<DtmConfigurationCache>(LazyDtmConfigurationCacheInitializer);
         _DtmResourceLoader = new LazyReference<IDtmResourceLoader>(LazyDtmResourceLoaderInitializer);
      }

      #endregion

      #region Public properties

      /// <summary>
      /// Gets the <see cref="DtmConfigurationManifest"/> with custom code part information.
      /// </summary>
      public DtmConfigurationManifest DtmManifest {
         get {
            return _CustomCodeLoader.Manifest;
         }
      }

      /// <summary>
      /// Gets the FDT version supported.
      /// </summary>
      public Version FdtVersion {
         get {
            return FdtVersionValue;
         }
      }

      /// <summary>
      /// Provides access to the cached <see cref="IDtmConfiguration"/> instance.
      /// Note, the <see cref="DtmConfiguration"/> is initialized on the first access.
      /// </summary>
      public DtmConfigurationCache DtmConfiguration {
         get {
            return _DtmConfiguration.Value;
         }
      }

      /// <summary>
      /// Provides access to the <see cref="IDtmResourceLoader"/> instance.
      /// Note, the <see cref="IDtmResourceLoader"/> is loaded once on first access.
      /// </summary>
      public IDtmResourceLoader DtmResourceLoader {
         get {
            return _DtmResourceLoader.Value;
         }
      }

      /// <summary>
      /// Returns true, if custom code part has been initialized.
      /// </summary>
      public bool IsDtmResourceLoaderInitialized {
         get {
            return _DtmResourceLoader.IsValueCreated;
         }
      }

      /// <summary>
      /// Evaluates the DtmConfiguration getter so the cache is built now, and any initializer
      /// failure surfaces at this call instead of a later one; GC.KeepAlive just gives the
      /// discarded value a use.
      /// </summary>
      public void ForceDtmConfigurationInitialization() {
         GC.KeepAlive(DtmConfiguration);
      }

      /// <summary>
      /// Returns True, if a DtmStaticFunctionProvider is referenced in the DtmConfiguration.manifest file.
      /// </summary>
      public bool IsStaticFunctionAvailable {
         // Reads the manifest directly, so this check builds neither the configuration cache nor
         // the resource loader. When it is false, GetStaticFunctions2 throws because its class
         // reference cannot be created.
         get {
            return _CustomCodeLoader.Manifest.DtmStaticFunctionProvider != null;
         }
      }

      #endregion

      #region Public methods

      /// <summary>
      /// Controls the DtmInformation reading and build.
      /// </summary>
      /// <returns>The information about DTM and preloading of all business logic information.</returns>
      public DtmInfo GetDtmInfo() {

         // Throws an FDT operation-failed exception when the manifest has no DtmDeviceModel entry.
         var coreAssemblyDtmRef = CreateCoreAssemblyClassReference(DtmClassName, _CustomCodeLoader.Manifest.DtmDeviceModel);

         // Left null, not empty, when no compatible dataset formats are configured, so
         // ProgIdsOfSupportedFdt1Dtms is only filled when at least one exists.
         FdtList<ProgId> compatibleDatasetFormats = null;
         if (DtmConfiguration.CompatibleDatasetFormats.Any()) {
            compatibleDatasetFormats = new FdtList<ProgId>();
            compatibleDatasetFormats.AddRange(DtmConfiguration.CompatibleDatasetFormats.Select(compatibleDatasetFormat => new ProgId(compatibleDatasetFormat.ProgId)));
         }

         var identity = DtmConfiguration.DtmIdentity;

         // Parses the identity's version string: "2.3.1" gives 2.3.1, while a single component
         // such as "2" or non-numeric text makes the Version constructor throw.
         var version = new Version(identity.Version);

         return new DtmInfo(coreAssemblyDtmRef, identity.Name, identity.Vendor, identity.Id, version, FdtVersion){ProgIdsOfSupportedFdt1Dtms = compatibleDatasetFormats};
      }

      /// <summary>
      /// Controls the supported types list reading and build.
      /// </summary>
      /// <param name="progressCallback">Callback to show progress.</param>
      /// <returns>Supported type information list.</returns>
      public FdtList<TypeInfo> GetSupportedTypes(ProgressCallback progressCallback) {

         // Reads all types through the configuration cache with progress reporting. Converting
         // each one also queries the resource loader, which creates it on first use.
         var types = DtmConfiguration.GetDeviceTypes(progressCallback);

         var supportedTypes = new FdtList<TypeInfo>();
         supportedTypes.AddRange(types.Select(ConvertToTypeInfo));

         return supportedTypes;
      }

      /// <summary>
      /// Controls the reading and build of information for one specified device type only.
      /// </summary>
      /// <param name="identifier">The unique type identifier.</param>
      /// <returns>Information for one specified supported device type.</returns>
      public TypeInfo GetSupportedType(Guid identifier) {

         // A failure for an unknown identifier comes straight from the cache; unlike in
         // GetDeviceIdentInfo, it is not wrapped here.
         var deviceType = DtmConfiguration.GetDeviceType(identifier);

         return ConvertToTypeInfo(deviceType);
      }

      /// <summary>
      /// Returns identification entries for one type and bus category. It first checks the
      /// arguments, then that the type exists, then that the type declares that bus category.
      /// </summary>
      public FdtList<DeviceIdentInfo> GetDeviceIdentInfo(Guid typeId, BusCategory busCategory) {

         if (typeId == Guid.Empty) {
            throw ExceptionFactory.FdtInvalidTypeIdException(this, _Logger, "The 'typeId' argument is an empty Guid.");
         }

         if (busCategory == null) {
            throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The 'busCategory' argument is a null-reference.");
         }

         TypeConfiguration typeConfiguration;

         // Any lookup failure, whatever its exception type, is reported as an invalid type id and
         // keeps the original as inner exception.
         try {
            typeConfiguration = DtmConfiguration.GetDeviceType(typeId);
         } catch (Exception e) {
            throw ExceptionFactory.FdtInvalidTypeIdException(this, _Logger, e, "Failed to perform the GetDeviceIdentInfo method. The specified 'typeId' is unknown: '{0}'.", typeId);
         }

         // Membership is decided with BusCategoryComparer.Default over the type's declared
         // categories.
         if (!typeConfiguration.BusCategories.Any(category => BusCategoryComparer.Default.Equals(category, busCategory))) {
            throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The specifies 'busCategory' is not supported by DeviceType with specified 'typeId': '{0}'.", typeId);
         }

         var identInfos = typeConfiguration.GetDeviceIdentInfos(busCategory);

         var deviceIdentList = new FdtList<DeviceIdentInfo>();
         deviceIdentList.AddRange(identInfos);

         return deviceIdentList;
      }

      /// <summary>
      /// Gets an icon for given identifier. The native icon handle will be created during the object creation.
      /// </summary>
      /// <param name="id">The icon identifier.</param>
      /// <returns>The <see cref="Icon"/> instance, or null reference if id not available.</returns>
      public Icon GetFdtIcon(string id) {
         // On the first call this creates the resource loader, and with it the configuration
         // cache.
         return DtmResourceLoader.GetIcon(id);
      }

      /// <summary>
      /// Gets a bitmap for given identifier. The native icon handle will be created during the object creation.
      /// </summary>
      /// <param name="id">The bitmap identifier.</param>
      /// <returns>The <see cref="Bitmap"/> instance, or null reference if id not available.</returns>
      public Bitmap GetFdtBitmap(string id) {
         return DtmResourceLoader.GetBitmap(id);
      }

      /// <summary>
      /// Builds the StaticFunctionInfo for one type from a class reference to the Core
      /// StaticFunction2Provider and the type's validated static function descriptions. The
      /// description list is null when the type has no functions.
      /// </summary>
      public StaticFunctionInfo GetStaticFunctions2(TypeInfo deviceType) {

         if (deviceType == null) {
            // A null type is reported as an invalid type id, the same exception kind used for
            // unknown ids.
            throw ExceptionFactory.FdtInvalidTypeIdException(this, _Logger, "Invalid device type was specified.");
         }

         // Built before the functions are read, so a manifest without a DtmStaticFunctionProvider
         // fails here even for a type with no functions.
         var dtmClassReference = CreateCoreAssemblyClassReference(StaticFunction2ProviderClassName, _CustomCodeLoader.Manifest.DtmStaticFunctionProvider);

         FdtList<StaticFunctionDescription> staticFunctionDescriptions = null;

         // Throws on an unknown type id or on the first invalid function definition.
         var functions = ReadStaticFunctions(deviceType.Id);
         if (functions.Any()) {
            staticFunctionDescriptions = new FdtList<StaticFunctionDescription>();
            staticFunctionDescriptions.AddRange(functions);
         }

         return new StaticFunctionInfo(staticFunctionDescriptions, dtmClassReference);
      }

      /// <summary>
      /// Test hooks read only by the lazy initializers; null in normal use.
      /// </summary>
      internal IDtmConfiguration TestDtmConfiguration { get; private set; }

      internal Version TestConfigurationAssemblyVersion { get; private set; }

      internal IDtmResourceLoader TestDtmResourceLoader { get; private set; }

      #endregion

      #region Static function reading...

      /// <summary>
      /// Looks up the type and checks every static function before returning the type's sequence.
      /// The first invalid function ends the call with an exception naming the type and the
      /// function id.
      /// </summary>
      private IEnumerable<StaticFunctionDescription> ReadStaticFunctions(Guid typeIdentifier) {

         ITypeConfiguration deviceType;

         try {
            deviceType = DtmConfiguration.GetDeviceType(typeIdentifier);
         }
         catch (Exception e) {
            throw ExceptionFactory.FdtInvalidTypeIdException(this, _Logger, e, "Failed to perform the GetDeviceIdentInfo method. The specified 'typeIdentifier' is unknown: '{0}'.", typeIdentifier);
         }

         var staticFunctions = deviceType.StaticFunctions;

         foreach (var staticFunctionDescription in staticFunctions) {
            try {
               try {
                  // Each protocol must have communication type Required; any other type rejects
                  // the whole call.
                  foreach (var protocolId in staticFunctionDescription.ProtocolIds) {
                     if (protocolId.CommunicationType != BusCategory.CategoryType.Required) {
                        throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "Found invalid protocol type in static function definition by DeviceType with specified 'typeIdentifier': '{0}', Static Function Id: {1}. Only required protocols are allowed.", typeIdentifier, staticFunctionDescription.FunctionId);
                     }
                  }
               } catch (NullReferenceException e) {
                  // NOTE This workaround is here because exceptions raised here will be swallowed by the FDT Factory
                  throw new VerifyException("NullReferenceException is raised during verify call of StaticFunctionDescription. As workaround it is wrapped into VerifyException.", e);
               }
            } catch (VerifyException e) {
               // A VerifyException from the inner block is turned into an FDT invalid-value
               // exception carrying the type and function id. This includes a wrapped
               // NullReferenceException, such as one from a null ProtocolIds.
               throw ExceptionFactory.FdtInvalidValueException(this, _Logger, e, "Found invalid static function definition by DeviceType with specified 'typeIdentifier': '{0}', Static Function Id: {1}.", typeIdentifier, staticFunctionDescription.FunctionId);
            }
         }

         // The same sequence that was checked is returned, not a copy.
         return staticFunctions;
      }

      #endregion

      #region Private methods...

      /// <summary>
      /// Create a class reference into the DTM Core assembly.
      /// </summary>
      /// <returns>The <see cref="DynamicClassReference"/></returns>
      private DynamicClassReference CreateCoreAssemblyClassReference(string coreClassName, DtmClassReference customCodeClassReference) {

         // Callers pass a manifest entry; null means that custom code part is not declared in
         // DtmConfiguration.manifest.
         if (customCodeClassReference == null) {
            throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "Failed to create DynamicClassReference for '{0}' class due to missing custom code part in {1} file.", coreClassName, "DtmConfiguration.manifest");
         }

         // Version and public key token are taken from the assembly containing this class and used
         // as the Core assembly's values in the reference.
         var assemblyName = typeof(DtmInformationProvider).Assembly.GetName();
         var coreAssemblyVersion = assemblyName.Version;
         var coreAssemblyPublicKeyToken = assemblyName.GetPublicKeyTokenString();

         // Finds the custom code assembly in the manifest's assembly table by the name in the
         // class reference. Its CLR and platform entries are copied into the Core assembly info
         // below.
         var customCodeAssembly = _CustomCodeLoader.Manifest.DtmAssemblies[customCodeClassReference.AssemblyName];


         return new DynamicClassReference(

            new Fdt.Deployment.AssemblyInfo {
               Name                       = CoreAssemblyName,
               PublicKeyToken             = coreAssemblyPublicKeyToken,
               SupportedCLRVersions       = customCodeAssembly.SupportedCLRVersions,
               SupportedHardwarePlattform = customCodeAssembly.SupportedHardwarePlattform,
               SupportedTargetPlatform    = customCodeAssembly.SupportedTargetPlatform,
               Version                    = coreAssemblyVersion
            },
            coreClassName
         );
      }

      /// <summary>
      /// Frees all DTM Core resources.
      /// </summary>
      public void Dispose() {

         // Checked first because reading DtmResourceLoader would otherwise create the loader, and
         // the configuration, just to dispose it. The configuration cache is not disposed here.
         if (IsDtmResourceLoaderInitialized) {
            DtmResourceLoader.Dispose();
         }
      }

      /// <summary>
      /// Initialize runs before the cache is returned, so callers of DtmConfiguration only ever
      /// receive an initialized cache.
      /// </summary>
      private DtmConfigurationCache LazyDtmConfigurationCacheInitializer() {

         // Test path: uses the injected configuration and version, and its exceptions propagate
         // without wrapping.
         if (_IsComponentTestActivated) {
            _Logger.LogInfo(this, "DtmConfigurationCache initialized with a test instance.");
            var testDtmConfigurationCache = new DtmConfigurationCache(_Logger, TestDtmConfiguration, TestConfigurationAssemblyVersion);
            testDtmConfigurationCache.Initialize(_DtmRootPath, _DtmCustomSettings, _Logger.CustomCodeLogger);
            return testDtmConfigurationCache;
         }

         try {
            var dtmConfiguration = _CustomCodeLoader.CreateDtmConfiguration();
            var dtmConfigurationCache = new DtmConfigurationCache(_Logger, dtmConfiguration, _CustomCodeLoader.GetDtmConfigurationAssemblyVersion());
            dtmConfigurationCache.Initialize(_DtmRootPath, _DtmCustomSettings, _Logger.CustomCodeLogger);
            return dtmConfigurationCache;
         }
         catch (Exception e) {
            // Any failure while creating, versioning or initializing the custom configuration
            // becomes an FDT operation-failed exception that names the root path.
            throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "Failed to create instance of custom {0} implementation. DTM RootPath={1}", typeof(IDtmConfiguration).Name, _DtmRootPath);
         }
      }

      private IDtmResourceLoader LazyDtmResourceLoaderInitializer() {

         // In test mode the injected loader is returned unchanged and the configuration is not
         // consulted.
         if (_IsComponentTestActivated) {
            _Logger.LogInfo(this, "DtmResourceLoader initialized with a test instance.");
            return TestDtmResourceLoader;
         }

         // Reads DtmConfiguration, so creating the resource loader builds the configuration cache
         // first if it does not exist yet.
         return new DtmResourceLoader(_Logger, _DtmRootPath, DtmConfiguration.GetCustomResources(), _CustomCodeLoader.GetDtmConfigurationAssembly());
      }

      #endregion

      #region Conversion

      /// <summary>
      /// Creates the subtype-specific TypeInfo, then fills the fields shared by the device, module
      /// and block kinds. Any other TypeConfiguration subtype raises an operation-failed exception.
      /// </summary>
      private TypeInfo ConvertToTypeInfo(TypeConfiguration typeConfiguration) {

         if (typeConfiguration == null) {
            throw new ArgumentNullException("typeConfiguration");
         }

         TypeInfo typeInfo;

         if (typeConfiguration is DeviceTypeConfiguration) {
            typeInfo = ConvertToTypeInfo((DeviceTypeConfiguration)typeConfiguration);
         } else if (typeConfiguration is ModuleTypeConfiguration) {
            typeInfo = ConvertToTypeInfo((ModuleTypeConfiguration)typeConfiguration);
         } else if (typeConfiguration is BlockTypeConfiguration) {
            typeInfo = ConvertToTypeInfo((BlockTypeConfiguration)typeConfiguration);
         } else {
            throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The type of DTM type configuration is not supported. The only supported configuration types are {0}, {1} and {2}. Used Type: '{3}'.", typeof(DeviceTypeConfiguration).Name, typeof(ModuleTypeConfiguration).Name, typeof(BlockTypeConfiguration).Name, typeConfiguration.GetType());
         }

         // Identity supplies id, name, version and vendor; the id also keys the bitmap and icon
         // lookups below.
         var identity = typeConfiguration.Identity;

         typeInfo.Id = identity.Id;
         typeInfo.ProductName = identity.Name;
         typeInfo.ProductRevision = identity.Version;
         typeInfo.ProductManufacturerName = identity.Vendor;

         typeInfo.CommunicationSupport = typeConfiguration.CommunicationSupport;
         typeInfo.BusCategories = ConvertToBusCategoryList(typeConfiguration.BusCategories);
         // DatasetFormatId becomes the used format and SupportedDatasetFormats becomes the
         // read-supported list.
         typeInfo.DatasetFormats = ConvertToDatasetFormats(typeConfiguration.DatasetFormatId, typeConfiguration.SupportedDatasetFormats);
         typeInfo.Roles = ConvertToRoleList(typeConfiguration.DeviceRoles);

         typeInfo.Date = typeConfiguration.Date;
         typeInfo.Descriptor = typeConfiguration.Descriptor;
         typeInfo.Documents = ConvertToDocumentList(typeConfiguration.Documents);

         // Queries the resource loader, so converting any type creates it, and the configuration
         // cache, if needed. No entries yields null rather than empty lists.
         typeInfo.Bitmaps = ConvertToFdtBitmapInfoList(DtmResourceLoader.GetFdtBitmapInfos(identity.Id));
         typeInfo.Icons = ConvertToFdtIconInfoList(DtmResourceLoader.GetFdtIconInfos(identity.Id));

         return typeInfo;
      }

      /// <summary>
      /// Only device types translate their category through ConvertToDtmCategory; module and block
      /// types get a fixed category.
      /// </summary>
      private static TypeInfo ConvertToTypeInfo(DeviceTypeConfiguration typeConfiguration) {

         var typeInfo = new DeviceTypeInfo();

         typeInfo.DtmCategory = ConvertToDtmCategory(typeConfiguration.Category);
         typeInfo.DeviceClassifications = ConvertToDeviceClassificationList(typeConfiguration.DeviceClassifications);

         return typeInfo;
      }

      private static TypeInfo ConvertToTypeInfo(ModuleTypeConfiguration typeConfiguration) {

         var typeInfo = new ModuleTypeInfo();

         // Module types always report ModuleDevice, whatever their configuration holds.
         typeInfo.DtmCategory = DtmCategory.ModuleDevice;
         typeInfo.ModuleClassifications = ConvertToDeviceClassificationList(typeConfiguration.ModuleClassifications);

         return typeInfo;
      }

      private static TypeInfo ConvertToTypeInfo(BlockTypeConfiguration typeConfiguration) {

         var typeInfo = new BlockTypeInfo();

         // Block types always report BlockDevice; their own Category value goes into the separate
         // Category field.
         typeInfo.DtmCategory = DtmCategory.BlockDevice;
         typeInfo.Category = typeConfiguration.Category;
         typeInfo.Profile = typeConfiguration.Profile;
         typeInfo.ProfileRevision = typeConfiguration.ProfileRevision;

         return typeInfo;
      }

      /// <summary>
      /// Unlike the role, document, bitmap and icon converters, this one and the bus category
      /// converter return an empty list rather than null for empty input.
      /// </summary>
      private static FdtList<DeviceClassification> ConvertToDeviceClassificationList(IEnumerable<DeviceClassification> deviceClassifications) {

         var deviceClassificationList = new FdtList<DeviceClassification>();
         deviceClassificationList.AddRange(deviceClassifications);

         return deviceClassificationList;
      }

      /// <summary>
      /// Maps one to one, with CompositeDevice becoming DeviceAndShadowCompositeDTM. Any other
      /// value, including one outside the enum, throws ArgumentOutOfRangeException.
      /// </summary>
      private static DtmCategory ConvertToDtmCategory(DeviceTypeCategory deviceTypeCategory) {

         switch (deviceTypeCategory) {
            case DeviceTypeCategory.Device:
               return DtmCategory.Device;
            case DeviceTypeCategory.CompositeDevice:
               return DtmCategory.DeviceAndShadowCompositeDTM;
            case DeviceTypeCategory.Communication:
               return DtmCategory.Communication;
            case DeviceTypeCategory.Gateway:
               return DtmCategory.Gateway;
            default:
               throw new ArgumentOutOfRangeException("deviceTypeCategory");
         }
      }

      private static FdtList<BusCategory> ConvertToBusCategoryList(IEnumerable<BusCategory> busCategories) {

         var busCategoryList = new FdtList<BusCategory>();
         busCategoryList.AddRange(busCategories);

         return busCategoryList;
      }

      /// <summary>
      /// Used is always set. ReadSupported stays null when no supported formats are listed.
      /// </summary>
      private static DatasetFormats ConvertToDatasetFormats(DatasetFormatId usedDatasetFormatId, IEnumerable<DatasetFormatId> supportedDatasetFormats) {

         FdtList<DatasetFormat> readSupportedDatasetFormats = null;

         // Calling Any on a null sequence throws ArgumentNullException; this converter has no null
         // check, unlike the ones below.
         if (supportedDatasetFormats.Any()) {
            readSupportedDatasetFormats = new FdtList<DatasetFormat>();
            readSupportedDatasetFormats.AddRange(supportedDatasetFormats.Select(supportedDatasetFormat => new DatasetFormat(supportedDatasetFormat.Value)));
         }

         return new DatasetFormats {
            Used = new DatasetFormat(usedDatasetFormatId.Value),
            ReadSupported = readSupportedDatasetFormats
         };
      }

      /// <summary>
      /// Both null and empty input give null, so TypeInfo.Roles is left unset rather than set to an
      /// empty list.
      /// </summary>
      private static FdtList<Role> ConvertToRoleList(IEnumerable<Role> deviceRoles) {

         FdtList<Role> roles = null;

         if (deviceRoles != null && deviceRoles.Any()) {
            roles = new FdtList<Role>();
            roles.AddRange(deviceRoles);
         }

         return roles;
      }

      /// <summary>
      /// Same rule as for roles: null or empty input returns null.
      /// </summary>
      private static FdtList<Document> ConvertToDocumentList(IEnumerable<Document> documents) {

         FdtList<Document> documentList = null;

         if (documents != null && documents.Any()) {
            documentList = new FdtList<Document>();
            documentList.AddRange(documents);
         }

         return documentList;
      }

      /// <summary>
      /// Same null-for-empty rule; input comes from the resource loader's bitmap infos for one type
      /// id.
      /// </summary>
      private static FdtList<FdtBitmapInfo> ConvertToFdtBitmapInfoList(IEnumerable<FdtBitmapInfo> bitmaps) {

         FdtList<FdtBitmapInfo> fdtBitmapInfos = null;

         if (bitmaps != null && bitmaps.Any()) {
            fdtBitmapInfos = new FdtList<FdtBitmapInfo>();
            fdtBitmapInfos.AddRange(bitmaps);
         }

         return fdtBitmapInfos;
      }

      /// <summary>
      /// Same null-for-empty rule; input comes from the resource loader's icon infos for one type
      /// id.
      /// </summary>
      private static FdtList<FdtIconInfo> ConvertToFdtIconInfoList(IEnumerable<FdtIconInfo> icons) {

         FdtList<FdtIconInfo> fdtIconInfos = null;

         if (icons != null && icons.Any()) {
            fdtIconInfos = new FdtList<FdtIconInfo>();
            fdtIconInfos.AddRange(icons);
         }

         return fdtIconInfos;
      }

      #endregion
   }
}
