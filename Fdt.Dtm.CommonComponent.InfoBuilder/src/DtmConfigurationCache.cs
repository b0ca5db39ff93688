/*
 * Wraps an IDtmConfiguration so that each of its answers is read once, checked and then reused.
 * DtmIdentity, GetDeviceTypes, GetDeviceType and CompatibleDatasetFormats call the wrapped
 * instance only while their cache field is null or lacks the key. They turn its exceptions into
 * logged FdtOperationFailedException, fill empty versions and run the validators before storing a
 * result. Type configurations take a missing version from DtmIdentity and are checked against its
 * Id, so reading any type also loads and validates the DTM identity. A failed check leaves the
 * cache unset, so the next call asks the wrapped instance again; the caches have no locking, and
 * Initialize does not clear them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;

namespace Fdt.Dtm.CommonComponent.InfoBuilder
{
	/// <summary>
	/// Provides transparent caching of IDtmConfiguration response messages and additional information validation.
	/// </summary>
	/// <threadsafety instance="false"/>
	internal sealed class DtmConfigurationCache : IDtmConfiguration
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DtmConfigurationCache"/> class.
		/// </summary>
		internal DtmConfigurationCache(DtmLogger logger, IDtmConfiguration configuration, Version configurationAssemblyVersion)
		{
			//Validate...
			if (logger == null) throw new ArgumentNullException("logger");
			// Null arguments fail here with ArgumentNullException, so every later member can use
			// these fields without null checks.
			if (configuration == null) throw new ArgumentNullException("configuration");
			if (configurationAssemblyVersion == null) throw new ArgumentNullException("configurationAssemblyVersion");
			//OK...
			_Logger = logger;
			_Configuration = configuration;
			_ConfigurationAssemblyVersion = configurationAssemblyVersion;
			// Each null cache means "not loaded yet"; the members below test for null to decide
			// whether to call the wrapped instance.
			_DtmIdentityPropertyValueCache = null;
			_GetDeviceTypesMethodResultCache = null;
			_GetDeviceTypeMethodResultsCache = null;
			_CompatibleDatasetFormatsPropertyValueCache = null;
			_IsInitializeMethodCalled = false;
		}

		#region IDtmConfiguration Members

		/// <summary>
		/// Nothing is cached or validated here.
		/// </summary>
		public IDtmResources GetCustomResources()
		{
			// Returns the wrapped object itself when it also implements IDtmResources, and null
			// when it does not.
			return _Configuration as IDtmResources;
		}

		public IdentityInfo DtmIdentity
		{
			get
			{
				//Read the value from the underlying instance and cache it...
				if (_DtmIdentityPropertyValueCache == null)
				{
					// The value is only assigned to the cache after the version fill-in and
					// validation succeed, so a bad identity is fetched again on the next read.
					IdentityInfo freshIdentity;
					try
					{
						// Any exception from the wrapped getter, including argument or state
						// errors, is logged and rethrown as FdtOperationFailedException with the
						// original as inner exception.
						freshIdentity = _Configuration.DtmIdentity;
					}
					catch (Exception e)
					{
						//Log & Throw...
						throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "The IDtmConfiguration.DtmIdentity value inaccessible due to unexpected exception.");
					}

					//Validate...
					if (freshIdentity == null)
					{
						//Log & Throw...
						throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The IDtmConfiguration.DtmIdentity value is null.");
					}

					//Lock the identity while checking and updating its version...
					lock (freshIdentity)
					{
						//Has empty version?
						if (freshIdentity.IsVersionEmpty)
						{
							//Update...
							freshIdentity.UpdateEmptyVersion(_ConfigurationAssemblyVersion.ToString());
						}
					}

					//Validate...
					ValidateDtmIdentity(freshIdentity);

					//Store it...
					_DtmIdentityPropertyValueCache = freshIdentity;
				}

				//Done...
				return _DtmIdentityPropertyValueCache;
			}
		}

		/// <summary>
		/// Argument checks throw ArgumentNullException directly; only failures inside the wrapped
		/// Initialize are wrapped and logged.
		/// </summary>
		public void Initialize(string dtmRootPath, IDtmCustomSettings customSettings, IDtmLogger dtmLogger)
		{
			//Validate...
			if (dtmRootPath == null) throw new ArgumentNullException("dtmRootPath");
			// The flag below is set after these checks but before forwarding, so it is true even
			// when the wrapped Initialize throws.
			if (customSettings == null) throw new ArgumentNullException("customSettings");
			if (dtmLogger == null) throw new ArgumentNullException("dtmLogger");

			//Mark as called...
			_IsInitializeMethodCalled = true;

			//Just forward to the underlying instance...
			try
			{
				// Values cached before this call are kept, so a DtmIdentity read before Initialize
				// is not refreshed by it.
				_Configuration.Initialize(dtmRootPath, customSettings, dtmLogger);
			}
			catch (Exception e)
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "The IDtmConfiguration.Initialize method call is failed due to unexpected exception.");
			}
		}

		/// <summary>
		/// The callback is passed on only when the list is first loaded; later calls return the
		/// cached collection without calling the new callback.
		/// </summary>
		public IEnumerable<TypeConfiguration> GetDeviceTypes(ProgressCallback progressCallback)
		{
			//Validate...
			if (progressCallback == null)
			{
				// This check runs before the cache test, so a null callback is rejected even when
				// a cached result exists.
				throw new ArgumentNullException("progressCallback");
			}

			//Reuse cached result...
			if (_GetDeviceTypesMethodResultCache == null)
			{
				//Read the value from the underlying instance...
				IEnumerable<TypeConfiguration> typeConfigurationCollection;
				try
				{
					// Any exception from the wrapped call is logged and rethrown as
					// FdtOperationFailedException.
					typeConfigurationCollection = _Configuration.GetDeviceTypes(progressCallback);
				}
				catch (Exception e)
				{
					//Log & Throw...
					throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "The IDtmConfiguration.GetDeviceTypes method call is failed due to unexpected exception.");
				}

				//Validate...
				if (typeConfigurationCollection == null)
				{
					//Log & Throw...
					throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The IDtmConfiguration.GetDeviceTypes method return value is null.");
				}
				// Both a null and an empty result are errors, so a cached collection always holds
				// at least one item.
				if (!typeConfigurationCollection.Any())
				{
					//Log & Throw...
					throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The IDtmConfiguration.GetDeviceTypes method return value is an empty list.");
				}

				//Process...
				var newCache = new TypeConfigurationCollection();
				// Items go into a fresh collection that is published only after the loop, so one
				// failing item leaves the cache null. Two items with the same Identity.Id make the
				// keyed Add throw ArgumentException, which is not wrapped. Example: with a DTM
				// version of "1.0", an item with an empty version is given "1.0" before it is
				// validated.
				foreach (TypeConfiguration typeConfiguration in typeConfigurationCollection)
				{
					//Lock the identity while checking and updating its version...
					lock (typeConfiguration.Identity)
					{
						//Has empty version?
						if (typeConfiguration.Identity.IsVersionEmpty)
						{
							//Update...
							typeConfiguration.Identity.UpdateEmptyVersion(this.DtmIdentity.Version);
						}
					}

					//Validate...
					ValidateTypeConfiguration(typeConfiguration);

					//Store...
					newCache.Add(typeConfiguration);
				}

				//Allow to read...
				_GetDeviceTypesMethodResultCache = newCache;
			}

			//Done...
			return _GetDeviceTypesMethodResultCache;
		}

		/// <summary>
		/// An empty Guid is rejected as an invalid type id before any cache is touched.
		/// </summary>
		public TypeConfiguration GetDeviceType(Guid identifier)
		{
			//Validate...
			if (identifier == Guid.Empty)
			{
				//Log & Throw...
				throw ExceptionFactory.FdtInvalidTypeIdException(this, _Logger, "The 'identifier' argument of the IDtmConfiguration.GetDeviceType method is an empty Guid.");
			}

			//Ensure cache exists...
			var localCache = _GetDeviceTypeMethodResultsCache ?? (_GetDeviceTypeMethodResultsCache = new TypeConfigurationCollection());

			//Reuse cached result...
			if (localCache.Contains(identifier))
			{
				//Return...
				return localCache[identifier];
			}

			// If GetDeviceTypes has already loaded its list, that list is the only source. An
			// identifier missing from it leaves this null and leads to FdtInvalidTypeIdException
			// without asking the wrapped instance.
			TypeConfiguration freshTypeConfiguration = null;

			//Check GetDeviceTypes-cache...
			if (_GetDeviceTypesMethodResultCache != null)
			{
				//Do get...
				if (_GetDeviceTypesMethodResultCache.Contains(identifier))
				{
					//Get...
					freshTypeConfiguration = _GetDeviceTypesMethodResultCache[identifier];
				}
			}
			    else
			    {
					//Read the value from the underlying instance...
					try
					{
						// FdtInvalidTypeIdException from the wrapped call passes through
						// unchanged; any other exception is wrapped as
						// FdtOperationFailedException.
						freshTypeConfiguration = _Configuration.GetDeviceType(identifier);
					}
					catch (FdtInvalidTypeIdException)
					{
						//Rethrow...
						throw;
					}
					catch (Exception e)
					{
						//Log & Throw...
						throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "The IDtmConfiguration.GetDeviceType method call is failed due to unexpected exception.");
					}
			    }

			//Is null?
			if (freshTypeConfiguration == null)
			{
				//Log & Throw...
				throw ExceptionFactory.FdtInvalidTypeIdException(this, _Logger, "The IDtmConfiguration.GetDeviceType method call is failed. The type configuration with specified 'identifier' cannot be found: {0}.", identifier);
			}

			//Lock the identity while checking and updating its version...
			lock (freshTypeConfiguration.Identity)
			{
				//Has empty version?
				if (freshTypeConfiguration.Identity.IsVersionEmpty)
				{
					//Update...
					freshTypeConfiguration.Identity.UpdateEmptyVersion(this.DtmIdentity.Version);
				}
			}

			//Validate...
			ValidateTypeConfiguration(freshTypeConfiguration);

			//Store it...
			localCache.Add(freshTypeConfiguration);

			//Done...
			return freshTypeConfiguration;
		}

		/// <summary>
		/// A null answer from the wrapped getter is cached as an empty list. Any other answer is
		/// copied into a List once, so later reads do not enumerate the wrapped sequence again.
		/// </summary>
		public IEnumerable<CompatibleDatasetFormat> CompatibleDatasetFormats
		{
			get
			{
				//Read the value from the underlying instance and cache it...
				if (_CompatibleDatasetFormatsPropertyValueCache == null)
				{
					// Unlike the other members, nothing here is validated; only access failures
					// are turned into FdtOperationFailedException.
					IEnumerable<CompatibleDatasetFormat> freshCompatibleDatasetFormats;
					try
					{
						freshCompatibleDatasetFormats = _Configuration.CompatibleDatasetFormats;
					}
					catch (Exception e)
					{
						//Log & Throw...
						throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "The IDtmConfiguration.CompatibleDatasetFormats value inaccessible due to unexpected exception.");
					}
					//Store it...
					_CompatibleDatasetFormatsPropertyValueCache = (freshCompatibleDatasetFormats != null) ? new List<CompatibleDatasetFormat>(freshCompatibleDatasetFormats) : new List<CompatibleDatasetFormat>();
				}

				//Done...
				return _CompatibleDatasetFormatsPropertyValueCache;
			}
		}

		#endregion

		/// <summary>
		/// An empty version is accepted as is; the DtmIdentity getter fills it in before calling
		/// this.
		/// </summary>
		private void ValidateDtmIdentity(IdentityInfo identity)
		{
			// A non-empty version must parse as System.Version. For example, "1.2.3" passes, but
			// "1" or "1.x" throws, and the error is logged with the offending text. The parsed
			// value is only handed to GC.KeepAlive; the possible exception is what matters.
			if (identity == null)
				throw new ArgumentNullException("identity");

			//Has version?
			if (!identity.IsVersionEmpty)
			{
				//Validate the 'version' can be converted to System.Version...
				try
				{
					//Validate...
					GC.KeepAlive(new Version(identity.Version));
				}
				catch (Exception e)
				{
					//Log & Throw...
					throw ExceptionFactory.FdtOperationFailedException(this, _Logger, e, "The IDtmConfiguration.DtmIdentity.Version property value cannot be converted to System.Version value. Version={0}", identity.Version);
				}
			}
		}

		/// <summary>
		/// Common rules apply first, then rules for the runtime type. The type's Id must differ
		/// from the DTM's Id, and BusCategories must contain at least one entry.
		/// </summary>
		private void ValidateTypeConfiguration(ITypeConfiguration typeConfiguration)
		{
			//Validate...
			if (typeConfiguration == null)
				throw new ArgumentNullException("typeConfiguration");
			// Reading DtmIdentity here loads, fills and validates the identity if it is not cached
			// yet, so that getter's errors can surface from any type validation.
			if (typeConfiguration.Identity.Id == this.DtmIdentity.Id)
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The TypeConfiguration.Identity.Id equals to IDtmConfiguration.DtmIdentity.Id, but key are expected to be different.");
			}
			if (!typeConfiguration.BusCategories.Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The TypeConfiguration.BusCategories is an empty list, but at least one BusCategory item is expected.");
			}

			//Validate type-specific properties...
			var deviceType = typeConfiguration as DeviceTypeConfiguration;
			// The casts are tried in this order and the first match returns. A type that derives
			// from more than one of these classes is therefore checked only against the first one
			// listed.
			if (deviceType != null)
			{
				ValidateDeviceType(deviceType);
				return;
			}
			// A configuration of any other class falls through to the final throw, naming its
			// runtime type.
			var moduleType = typeConfiguration as ModuleTypeConfiguration;
			if (moduleType != null)
			{
				ValidateModuleType(moduleType);
				return;
			}
			var blockType = typeConfiguration as BlockTypeConfiguration;
			if (blockType != null)
			{
				ValidateBlockType(blockType);
				return;
			}

			//Otherwise, unknown configuration type...
			//Log & Throw...
			throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The type of DTM type configuration is not supported. The only supported configuration types are DeviceTypeConfiguration, ModuleTypeConfiguration and BlockTypeConfiguration. Used Type: '{0}'.", typeConfiguration.GetType());
		}

		/// <summary>
		/// A module needs at least one classification and at least one Required bus category, and
		/// no Supported ones. For example, {Required} passes, while {Required, Supported} fails on
		/// the Supported check.
		/// </summary>
		private void ValidateModuleType(ModuleTypeConfiguration deviceType)
		{
			//Validate MODULE-specific properties...
			if (!deviceType.ModuleClassifications.Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The ModuleTypeConfiguration.ModuleClassifications is an empty list, but at least one DeviceClassification item is expected.");
			}

			//Has Required BusCategory?
			if (!deviceType.BusCategories.Where(category => category.CommunicationType == BusCategory.CategoryType.Required).Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeConfiguration.BusCategories list doesn't contain any 'Required' BusCategory items, but at least one 'Required' BusCategory item is expected for Module DeviceType implementation.");
			}
			//Has Supported BusCategory?
			if (deviceType.BusCategories.Where(category => category.CommunicationType == BusCategory.CategoryType.Supported).Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeConfiguration.BusCategories list cannot contain any 'Supported' BusCategory items, but at least one 'Supported' BusCategory item is found for Module DeviceType implementation.");
			}
		}

		/// <summary>
		/// A block follows the same bus rules as a module: at least one Required and no Supported.
		/// No classification check is made.
		/// </summary>
		private void ValidateBlockType(BlockTypeConfiguration deviceType)
		{
			//Validate Block-specific properties...
			//Has Required BusCategory?
			if (!deviceType.BusCategories.Where(category => category.CommunicationType == BusCategory.CategoryType.Required).Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeConfiguration.BusCategories list doesn't contain any 'Required' BusCategory items, but at least one 'Required' BusCategory item is expected for Block DeviceType implementation.");
			}
			//Has Supported BusCategory?
			if (deviceType.BusCategories.Where(category => category.CommunicationType == BusCategory.CategoryType.Supported).Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeConfiguration.BusCategories list cannot contain any 'Supported' BusCategory items, but at least one 'Supported' BusCategory item is found for Block DeviceType implementation.");
			}
		}

		/// <summary>
		/// Every device type needs at least one classification. Its Category then picks the
		/// bus-category rules, and a value outside the four listed cases is an error.
		/// </summary>
		private void ValidateDeviceType(DeviceTypeConfiguration deviceType)
		{
			//Validate...
			if (!deviceType.DeviceClassifications.Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeConfiguration.DeviceClassifications is an empty list, but at least one DeviceClassification item is expected.");
			}

			// Rules per category: Device needs a Required entry. Communication needs a Supported
			// entry and no Required one. Gateway and CompositeDevice each need both.
			switch (deviceType.Category)
			{
				case DeviceTypeCategory.Device:
					ValidateDeviceDeviceType(deviceType);
					break;
				case DeviceTypeCategory.Communication:
					ValidateCommDeviceType(deviceType);
					break;
				case DeviceTypeCategory.Gateway:
					ValidateGatewayDeviceType(deviceType);
					break;
				case DeviceTypeCategory.CompositeDevice:
					ValidateCompositeDeviceDeviceType(deviceType);
					break;
				default:
					//Log & Throw...
					throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeCategory value is unknown: {0}.", deviceType.Category);
			}
		}

		/// <summary>
		/// A gateway must have at least one Required and at least one Supported category. For
		/// example, {Required} alone fails on the second check.
		/// </summary>
		private void ValidateGatewayDeviceType(DeviceTypeConfiguration deviceType)
		{
			//Validate Gateway-specific properties...
			//Has Required BusCategory?
			if (!deviceType.BusCategories.Where(category => category.CommunicationType == BusCategory.CategoryType.Required).Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeConfiguration.BusCategories list doesn't contain any 'Required' BusCategory items, but at least one 'Required' BusCategory item is expected for Gateway DeviceType implementation.");
			}
			//Has Supported BusCategory?
			if (!deviceType.BusCategories.Where(category => category.CommunicationType == BusCategory.CategoryType.Supported).Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeConfiguration.BusCategories list doesn't contain any 'Supported' BusCategory items, but at least one 'Supported' BusCategory item is expected for Gateway DeviceType implementation.");
			}
		}

		/// <summary>
		/// This is the reverse of Device: a communication type may not have any Required category
		/// but needs at least one Supported. For example, {Required, Supported} fails on the first
		/// check.
		/// </summary>
		private void ValidateCommDeviceType(DeviceTypeConfiguration deviceType)
		{
			//Validate Communication-specific properties...
			//Has Required BusCategory?
			if (deviceType.BusCategories.Where(category => category.CommunicationType == BusCategory.CategoryType.Required).Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeConfiguration.BusCategories list cannot contain any 'Required' BusCategory items, but at least one 'Required' BusCategory item is found for Communication DeviceType implementation.");
			}
			//Has Supported BusCategory?
			if (!deviceType.BusCategories.Where(category => category.CommunicationType == BusCategory.CategoryType.Supported).Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeConfiguration.BusCategories list doesn't contain any 'Supported' BusCategory items, but at least one 'Supported' BusCategory item is expected for Communication DeviceType implementation.");
			}
		}

		/// <summary>
		/// Only the presence of a Required category is checked; Supported entries are allowed but
		/// not needed.
		/// </summary>
		private void ValidateDeviceDeviceType(DeviceTypeConfiguration deviceType)
		{
			//Validate Device-specific properties...
			//Has Required BusCategory?
			if (!deviceType.BusCategories.Where(category => category.CommunicationType == BusCategory.CategoryType.Required).Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeConfiguration.BusCategories list doesn't contain any 'Required' BusCategory items, but at least one 'Required' BusCategory item is expected for Device DeviceType implementation.");
			}
		}

		/// <summary>
		/// The same pair of checks as for a gateway: both a Required and a Supported category must
		/// be present.
		/// </summary>
		private void ValidateCompositeDeviceDeviceType(DeviceTypeConfiguration deviceType)
		{
			//Validate CompositeDevice-specific properties...
			//Has Required BusCategory?
			if (!deviceType.BusCategories.Where(category => category.CommunicationType == BusCategory.CategoryType.Required).Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeConfiguration.BusCategories list doesn't contain any 'Required' BusCategory item, but at least one 'Required' BusCategory item is expected for CompositeDevice DeviceType implementation.");
			}
			//Has Supported BusCategory?
			if (!deviceType.BusCategories.Where(category => category.CommunicationType == BusCategory.CategoryType.Supported).Any())
			{
				//Log & Throw...
				throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DeviceTypeConfiguration.BusCategories list doesn't contain any 'Supported' BusCategory items, but at least one 'Supported' BusCategory item is expected for CompositeDevice DeviceType implementation.");
			}
		}

		#region Nested Types

		/// <summary>
		/// A KeyedCollection indexed by Identity.Id, which gives the Contains and indexer lookups
		/// by Guid used above. Adding a second item with an Id already present throws
		/// ArgumentException.
		/// </summary>
		private sealed class TypeConfigurationCollection : KeyedCollection<Guid, TypeConfiguration>
		{
			protected override Guid GetKeyForItem(TypeConfiguration item)
			{
				// The key is read when an item is added, so Identity must not be null at that
				// time.
				return item.Identity.Id;
			}
		}

		#endregion

		private readonly DtmLogger _Logger;
		private readonly IDtmConfiguration _Configuration;
		private readonly Version _ConfigurationAssemblyVersion;
		/// <summary>
		/// Null until the first successful DtmIdentity read; after that, the filled and validated
		/// identity is returned without calling the wrapped instance.
		/// </summary>
		private IdentityInfo _DtmIdentityPropertyValueCache;
		/// <summary>
		/// The complete, validated result of the first successful GetDeviceTypes call. Once it is
		/// set, GetDeviceType serves every lookup from it.
		/// </summary>
		private TypeConfigurationCollection _GetDeviceTypesMethodResultCache;
		/// <summary>
		/// Per-identifier results of GetDeviceType, created on first use and separate from the full
		/// list above.
		/// </summary>
		private TypeConfigurationCollection _GetDeviceTypeMethodResultsCache;
		private List<CompatibleDatasetFormat> _CompatibleDatasetFormatsPropertyValueCache;
		/// <summary>
		/// Set by Initialize once its arguments pass the null checks.
		/// </summary>
		private bool _IsInitializeMethodCalled;
	}
}
