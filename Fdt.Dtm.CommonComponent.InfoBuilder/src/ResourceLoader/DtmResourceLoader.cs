/*
 * Resolves a DTM's icons and bitmaps from two optional sources: a custom IDtmResources provider
 * and a configuration assembly read through AssemblyResourceReader. At construction, the
 * assembly's icon and bitmap definition strings are parsed into ResourceItem objects. These are
 * indexed by identifier and also grouped per device type GUID, and items without device type
 * references are appended to every device type list and kept as the generic list. GetIcon and
 * GetBitmap ask the custom provider first and fall back to the assembly items, which point either
 * to an embedded image or to a file below the DTM root path. The info methods list the assembly
 * items for a device type followed by the provider's entries, while ValidateDtmResources can empty
 * those per-type lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader
{
    /// <summary>
    /// Loads the icons and bitmaps of a DTM from custom resources, the configuration assembly or files.
    /// </summary>
    internal sealed class DtmResourceLoader : IDtmResourceLoader, IDisposable
    {
        /// <summary>
        /// Passed on to every exception built through ExceptionFactory and to the parser and
        /// validator, so errors from all stages reach the same log.
        /// </summary>
        private readonly DtmLogger _Logger;
        private readonly string _DtmRootPath;
        /// <summary>
        /// Null when no configuration assembly was given; HasEmbededResources tests exactly this,
        /// and every assembly-based lookup is skipped in that case.
        /// </summary>
        private readonly AssemblyResourceReader _AssemblyResourceReader;
        /// <summary>
        /// Parsed icon items keyed by FdtIdentifier, which is the item name; GetIcon looks
        /// identifiers up here and ValidateDtmResources validates these values.
        /// </summary>
        private readonly Dictionary<string, ResourceItem> _Icons;
        private readonly Dictionary<string, ResourceItem> _Bitmaps;
        /// <summary>
        /// For each referenced device type GUID, the icons that name it, followed by all generic
        /// icons; filled once by StoreDeviceTypeResources.
        /// </summary>
        private readonly Dictionary<Guid, List<ResourceItem>> _DeviceTypeIcons;
        private readonly Dictionary<Guid, List<ResourceItem>> _DeviceTypeBitmaps;
        /// <summary>
        /// Icons with no device type reference; returned for any device type that has no entry in
        /// the per-type dictionary.
        /// </summary>
        private readonly List<ResourceItem> _GenericIcons;
        private readonly List<ResourceItem> _GenericBitmaps;

        /// <summary>
        /// Initializes a new instance of the <see cref="DtmResourceLoader" /> class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>
        /// <param name="dtmRootPath">The path to the dtm root directory. The path will be used to find files with bitmaps and icons.</param>
        /// <param name="customResources">Custom resources  (optional).</param>
        /// <param name="configurationAssembly">Assembly that contains DTM configuration resources (optional).</param>
        /// <exception cref="System.ArgumentNullException">
        /// logger
        /// or
        /// dtmRootPath.
        /// </exception>
        public DtmResourceLoader(DtmLogger logger, string dtmRootPath, IDtmResources customResources, Assembly configurationAssembly)
        {
            // Only logger and dtmRootPath are required; customResources and configurationAssembly
            // may each be null, and either source alone is enough.
            if (null == logger)
            {
                throw new ArgumentNullException("logger");
            }

            // An empty path is rejected with the same ArgumentNullException as a null one, because
            // file-based resources are combined with this root.
            if (string.IsNullOrEmpty(dtmRootPath))
            {
                throw new ArgumentNullException("dtmRootPath");
            }

            _Logger = logger;
            _DtmRootPath = dtmRootPath;
            this.CustomResources = customResources;

            this._Bitmaps = new Dictionary<string, ResourceItem>();
            this._Icons = new Dictionary<string, ResourceItem>();

            this._DeviceTypeIcons = new Dictionary<Guid, List<ResourceItem>>();
            this._DeviceTypeBitmaps = new Dictionary<Guid, List<ResourceItem>>();
            this._GenericIcons = new List<ResourceItem>();
            this._GenericBitmaps = new List<ResourceItem>();

            this._AssemblyResourceReader = null;
            // AssemblyResourceReader logs rather than throws when the icon or bitmap resource is
            // missing, so a reader can exist with empty dictionaries and still count as embedded
            // resources.
            if (null != configurationAssembly)
            {
                this._AssemblyResourceReader = new AssemblyResourceReader(logger, configurationAssembly);
            }

            // Parses the definitions immediately, so a broken definition makes the constructor
            // throw FdtOperationFailedException instead of yielding a half-filled loader.
            LoadDtmResources();
        }

        public Icon GetIcon(string iconIdentifier)
        {
            Icon icon = null;

            // The custom provider wins. Only a null result falls through to the assembly, while an
            // exception from it is wrapped and thrown without trying the assembly.
            if (HasCustomResources)
            {
                try
                {
                    icon = CustomResources.GetIcon(iconIdentifier);
                }
                catch (Exception ex)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, ex, "The specified icon cannot be loaded: {0}.", iconIdentifier);
                }
            }

            // GetIconFromResource throws for unknown identifiers and unloadable images instead of
            // returning null, so the null check below is reached with null only when there are no
            // embedded resources.
            if (icon == null && HasEmbededResources)
            {
                icon = GetIconFromResource(iconIdentifier);
            }

            if (icon == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The specified icon cannot be found: {0}.", iconIdentifier);
            }

            return icon;
        }

        public void ValidateDtmResources(IEnumerable<TypeInfo> typeInfos)
        {
            // Device types with the same Id keep the first occurrence; this dictionary is built
            // before the early return, even though it is only used when embedded resources exist.
            var typeInfoDictionary = new Dictionary<Guid, TypeInfo>();
            foreach (var typeInfo in typeInfos)
            {
                if (!typeInfoDictionary.ContainsKey(typeInfo.Id))
                {
                    typeInfoDictionary.Add(typeInfo.Id, typeInfo);
                }
            }

            // Only assembly-based definitions are validated; items from the custom provider are
            // never checked here.
            if (!HasEmbededResources)
            {
                return;
            }

            // The validator receives the raw embedded image dictionaries so it can check that
            // definitions refer to images that actually exist.
            var resourceStructureValidator = new ResourceStructureValidator(
                _Logger,
                _DtmRootPath,
                typeInfoDictionary,
                _AssemblyResourceReader.Icons,
                _AssemblyResourceReader.Bitmaps);

            try
            {
                resourceStructureValidator.ValidateIcons(_Icons.Values);
            }
            catch (ResourceValidationException validationException)
            {
                // After a failed icon validation, the per-type and generic icon lists are emptied,
                // so GetFdtIconInfos then returns no assembly icons. _Icons is kept, so GetIcon
                // still resolves identifiers, and bitmap validation is not run because the
                // exception ends the method.
                this._DeviceTypeIcons.Clear();
                this._GenericIcons.Clear();
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, validationException, "Validation for DTM icon definitions failed.");
            }

            try
            {
                resourceStructureValidator.ValidateBitmaps(_Bitmaps.Values);
            }
            catch (ResourceValidationException validationException)
            {
                // Same effect for bitmaps: GetFdtBitmapInfos stops listing assembly bitmaps, while
                // GetBitmap still finds them by identifier.
                this._DeviceTypeBitmaps.Clear();
                this._GenericBitmaps.Clear();
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, validationException, "Validation for DTM bitmap definitions failed.");
            }
        }

        public Bitmap GetBitmap(string bitmapIdentifier)
        {
            Bitmap bitmap = null;

            if (HasCustomResources)
            {
                try
                {
                    bitmap = CustomResources.GetBitmap(bitmapIdentifier);
                }
                catch (Exception ex)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, ex, "The specified bitmap cannot be loaded: {0}.", bitmapIdentifier);
                }
            }

            if (bitmap == null && HasEmbededResources)
            {
                bitmap = GetBitmapFromResource(bitmapIdentifier);
            }

            if (bitmap == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The specified bitmap cannot be found: {0}.", bitmapIdentifier);
            }

            return bitmap;
        }

        public IEnumerable<FdtIconInfo> GetFdtIconInfos(Guid deviceTypeId)
        {
            List<FdtIconInfo> fdtIconInfos = new List<FdtIconInfo>();

            List<ResourceItem> deviceTypeIcons;
            // A device type with its own entry already has the generic icons appended, so falling
            // back to the generic list covers device types that no definition names explicitly.
            if (!this._DeviceTypeIcons.TryGetValue(deviceTypeId, out deviceTypeIcons))
            {
                deviceTypeIcons = this._GenericIcons;
            }

            if (this.HasEmbededResources)
            {
                foreach (ResourceItem resource in deviceTypeIcons)
                {
                    FdtIconInfo fdtIconInfo = new FdtIconInfo(resource.FdtIdentifier);
                    // Items without a parsed semantic default to ConceptualImage for icons,
                    // whereas bitmaps default to PhotoRealisticImage.
                    if (null != resource.Semantic)
                    {
                        fdtIconInfo.SemanticInfo = resource.Semantic.FdtSemanticInfo;
                    }
                    else
                    {
                        fdtIconInfo.SemanticInfo = PredefinedSemanticInfo.ConceptualImage;
                    }
                    fdtIconInfos.Add(fdtIconInfo);
                }
            }

            if (HasCustomResources)
            {
                try
                {
                    // Provider entries are appended after the assembly entries. A null result adds
                    // nothing, and an exception is wrapped with the device type id.
                    var fdtIconsFromCustomResources = this.CustomResources.GetFdtIcons(deviceTypeId);
                    if (null != fdtIconsFromCustomResources)
                    {
                        fdtIconInfos.AddRange(fdtIconsFromCustomResources);
                    }
                }
                catch (Exception ex)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, ex, "Cannot receive icons from IDtmResources.GetFdtIcons for device type {0}.", deviceTypeId);
                }
            }

            return fdtIconInfos;
        }

        public IEnumerable<FdtBitmapInfo> GetFdtBitmapInfos(Guid deviceTypeId)
        {
            List<FdtBitmapInfo> fdtBitmapInfos = new List<FdtBitmapInfo>();

            List<ResourceItem> deviceTypeBitmaps;
            // Same lookup as for icons: device types without an explicit entry get only the
            // generic bitmaps.
            if (!this._DeviceTypeBitmaps.TryGetValue(deviceTypeId, out deviceTypeBitmaps))
            {
                deviceTypeBitmaps = this._GenericBitmaps;
            }

            if (this.HasEmbededResources)
            {
                foreach (ResourceItem resource in deviceTypeBitmaps)
                {
                    SemanticInfo semanticInfo;
                    if (null != resource.Semantic)
                    {
                        semanticInfo = resource.Semantic.FdtSemanticInfo;
                    }
                    else
                    {
                        semanticInfo = PredefinedSemanticInfo.PhotoRealisticImage;
                    }
                    fdtBitmapInfos.Add(new FdtBitmapInfo(resource.FdtIdentifier, semanticInfo));
                }
            }

            if (HasCustomResources)
            {
                try
                {
                    // Bitmap entries from the custom provider follow the assembly ones; a null
                    // collection is ignored.
                    var fdtBitmapsFromCustomResources = CustomResources.GetFdtBitmaps(deviceTypeId);
                    if (null != fdtBitmapsFromCustomResources)
                    {
                        fdtBitmapInfos.AddRange(fdtBitmapsFromCustomResources);
                    }
                }
                catch (Exception ex)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, ex, "Cannot receive bitmaps from IDtmResources.GetFdtBitmaps for device type {0}.", deviceTypeId);
                }
            }

            return fdtBitmapInfos;
        }

        private bool HasEmbededResources
        {
            get
            {
                return null != _AssemblyResourceReader;
            }
        }

        private bool HasCustomResources
        {
            get
            {
                return null != CustomResources;
            }
        }

        private IDtmResources CustomResources { get; set; }

        /// <summary>
        /// Converts the raw definition dictionary into ResourceItem objects through
        /// ResourceDefinitionParser. A ResourceValidationException is logged with the given message
        /// and then thrown again, wrapped as FdtOperationFailedException.
        /// </summary>
        private IEnumerable<ResourceItem> ParseDefinitions(Dictionary<string, string> definitions, string validationErrorMessage)
        {
            List<ResourceItem> resourceItem = new List<ResourceItem>();
            try
            {
                var definitionParser = new ResourceDefinitionParser(_Logger, definitions);
                resourceItem = definitionParser.Parse();
            }
            catch (ResourceValidationException resourceValidationException)
            {
                _Logger.LogError(this, resourceValidationException, validationErrorMessage);
                resourceItem.Clear();
                throw ExceptionFactory.FdtOperationFailedException(this, this._Logger, resourceValidationException, "Failed to read Dtm resources.");
            }
            return resourceItem;
        }

        private void LoadDtmResources()
        {
            if (HasEmbededResources)
            {
                string validationErrorMessage = "DTM icon definitions are broken and ignored";
                // Both definition sets are parsed before any dictionary is filled, so a bitmap
                // parse failure also leaves _Icons empty.
                var iconResources = this.ParseDefinitions(_AssemblyResourceReader.IconResourceDefinitions, validationErrorMessage);

                validationErrorMessage = "DTM bitmap definitions are broken and ignored";
                var bitmapResources = this.ParseDefinitions(_AssemblyResourceReader.BitmapResourceDefinitions, validationErrorMessage);

                foreach (var iconResource in iconResources)
                {
                    // Dictionary.Add throws ArgumentException if two parsed items share the same
                    // FdtIdentifier.
                    _Icons.Add(iconResource.FdtIdentifier, iconResource);
                }

                foreach (var bitmapResource in bitmapResources)
                {
                    _Bitmaps.Add(bitmapResource.FdtIdentifier, bitmapResource);
                }

                // Clearing first ensures StoreDeviceTypeResources starts from empty per-type
                // dictionaries.
                this._DeviceTypeIcons.Clear();
                this._DeviceTypeBitmaps.Clear();

                this.StoreDeviceTypeResources(iconResources, bitmapResources);
            }
        }

        /// <summary>
        /// Example: icons A referencing G1, B referencing G1 and G2, and C with no reference give
        /// _DeviceTypeIcons G1:[A,B,C], G2:[B,C] and _GenericIcons [C]; bitmaps are grouped the
        /// same way.
        /// </summary>
        private void StoreDeviceTypeResources(IEnumerable<ResourceItem> icons, IEnumerable<ResourceItem> bitmaps)
        {
            List<ResourceItem> allIconsResources = new List<ResourceItem>();
            foreach (var resource in icons)
            {
                // Items without any device type reference are held back so they can be appended to
                // every list once all specific items are placed.
                if (!resource.DeviceTypeReferences.Any())
                {
                    allIconsResources.Add(resource);
                    continue;
                }

                foreach (var deviceTypeReference in resource.DeviceTypeReferences)
                {
                    List<ResourceItem> resourcesReferencedByDeviceType;
                    if (this._DeviceTypeIcons.ContainsKey(deviceTypeReference))
                    {
                        resourcesReferencedByDeviceType = this._DeviceTypeIcons[deviceTypeReference];
                    }
                    else
                    {
                        resourcesReferencedByDeviceType = new List<ResourceItem>();
                        this._DeviceTypeIcons.Add(deviceTypeReference, resourcesReferencedByDeviceType);
                    }
                    resourcesReferencedByDeviceType.Add(resource);
                }
            }

            if (allIconsResources.Any())
            {
                // Generic items are added after the device-specific ones and only to device types
                // that already have an entry; other device types are served by the generic list
                // itself.
                foreach (var keyValuePair in this._DeviceTypeIcons)
                {
                    keyValuePair.Value.AddRange(allIconsResources);
                }
                this._GenericIcons.AddRange(allIconsResources);
            }

            // Same grouping for bitmaps, writing into _DeviceTypeBitmaps and _GenericBitmaps.
            List<ResourceItem> allBitmapsResources = new List<ResourceItem>();
            foreach (var resource in bitmaps)
            {
                if (!resource.DeviceTypeReferences.Any())
                {
                    allBitmapsResources.Add(resource);
                    continue;
                }

                foreach (var deviceTypeReference in resource.DeviceTypeReferences)
                {
                    List<ResourceItem> resourcesReferencedByDeviceType;
                    if (this._DeviceTypeBitmaps.ContainsKey(deviceTypeReference))
                    {
                        resourcesReferencedByDeviceType = this._DeviceTypeBitmaps[deviceTypeReference];
                    }
                    else
                    {
                        resourcesReferencedByDeviceType = new List<ResourceItem>();
                        this._DeviceTypeBitmaps.Add(deviceTypeReference, resourcesReferencedByDeviceType);
                    }
                    resourcesReferencedByDeviceType.Add(resource);
                }
            }

            if (allBitmapsResources.Any())
            {
                foreach (var keyValuePair in this._DeviceTypeBitmaps)
                {
                    keyValuePair.Value.AddRange(allBitmapsResources);
                }
                this._GenericBitmaps.AddRange(allBitmapsResources);
            }
        }

        private Icon GetIconFromResource(string iconIdentifier)
        {
            // An identifier unknown to the parsed definitions is reported as an invalid value
            // rather than as a load failure.
            if (!this._Icons.ContainsKey(iconIdentifier))
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The specified icon identifier is not found: {0}", iconIdentifier);
            }

            Icon icon;
            var resource = this._Icons[iconIdentifier];
            // An empty FileLocation means an embedded image. The lookup key is ResourceReference
            // when set, otherwise the item's own name.
            if (string.IsNullOrEmpty(resource.FileLocation))
            {
                var resourceReference = resource.ResourceReference;
                if (string.IsNullOrEmpty(resourceReference))
                {
                    resourceReference = resource.Name;
                }

                if (_AssemblyResourceReader.Icons.ContainsKey(resourceReference))
                {
                    // The returned icon is the reader's own instance, shared by every call and
                    // disposed when this loader is disposed.
                    icon = _AssemblyResourceReader.Icons[resourceReference];
                }
                else
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The specified icon cannot be loaded: {0}", iconIdentifier);
                }
            }
            else
            {
                // FileLocation is treated as relative to the DTM root; Path.Combine returns it
                // unchanged if it is already rooted.
                string path = Path.Combine(this._DtmRootPath, resource.FileLocation);
                // LoadIconFromFile logs and returns null on any error; this turns that null into
                // an FdtOperationFailedException. Each call creates a new Icon object from the
                // file.
                icon = _AssemblyResourceReader.LoadIconFromFile(path);
                if (null == icon)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The specified icon cannot be loaded: {0}", iconIdentifier);
                }
            }
            return icon;
        }

        private Bitmap GetBitmapFromResource(string bitmapIdentifier)
        {
            if (!this._Bitmaps.ContainsKey(bitmapIdentifier))
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The specified bitmap identifier is not found: {0}", bitmapIdentifier);
            }

            Bitmap bitmap;
            var resource = this._Bitmaps[bitmapIdentifier];
            // Same resolution order as for icons: file location first, then ResourceReference,
            // then the item name as the embedded key.
            if (string.IsNullOrEmpty(resource.FileLocation))
            {
                var resourceReference = resource.ResourceReference;
                if (string.IsNullOrEmpty(resourceReference))
                {
                    resourceReference = resource.Name;
                }

                if (_AssemblyResourceReader.Bitmaps.ContainsKey(resourceReference))
                {
                    bitmap = _AssemblyResourceReader.Bitmaps[resourceReference];
                }
                else
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The specified bitmap cannot be loaded: {0}", bitmapIdentifier);
                }
            }
            else
            {
                string path = Path.Combine(this._DtmRootPath, resource.FileLocation);
                // A failed file read has already been logged by the reader; here it becomes an
                // exception naming the identifier.
                bitmap = _AssemblyResourceReader.LoadBitmapFromFile(path);

                if (null == bitmap)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The specified bitmap cannot be loaded: {0}", bitmapIdentifier);
                }
            }
            return bitmap;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Disposing the reader disposes all embedded icons and bitmaps, including instances
            // that earlier GetIcon or GetBitmap calls returned.
            if (_AssemblyResourceReader != null)
            {
                _AssemblyResourceReader.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
