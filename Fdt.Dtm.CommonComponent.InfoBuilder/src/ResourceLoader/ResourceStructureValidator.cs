/*
 * Checks parsed ResourceItems against what the DTM actually supplies: known device types, embedded
 * icons and bitmaps held in dictionaries, and files under the DTM root folder. Icon and bitmap
 * definitions are passed in separately through ValidateIcons and ValidateBitmaps, and both go to
 * ValidateItem with a ValidationType that chooses which embedded dictionary is searched. Each item
 * must name only known device types and point to exactly one image source. That source is either
 * ResourceReference, FileLocation, or, when neither is set, an embedded image keyed by the item's
 * own name. The first broken rule throws ResourceValidationException, and the items after it are
 * not checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;


namespace Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader
{
	internal sealed class ResourceStructureValidator
	{
		private readonly Dictionary<Guid, TypeInfo> _AvailableDeviceTypes;
		private readonly Dictionary<string, Icon> _AvailableIcons;
		private readonly Dictionary<string, Bitmap> _AvailableBitmaps;
		private readonly string _DtmRootPath;
		private readonly DtmLogger _DtmLogger;

		/// <summary>
		/// All five arguments are required; the dictionaries are kept by reference, so the caller's
		/// later changes to them are visible here.
		/// </summary>
		public ResourceStructureValidator(DtmLogger dtmLogger, string dtmRootPath, Dictionary<Guid, TypeInfo> availableDeviceTypes, Dictionary<string, Icon> availableIcons, Dictionary<string, Bitmap> availableBitmaps)
		{
			if (dtmLogger == null)
			{
				throw new ArgumentNullException("dtmLogger");
			}
			if (dtmRootPath == null)
			{
				throw new ArgumentNullException("dtmRootPath");
			}
			if (availableDeviceTypes == null)
			{
				throw new ArgumentNullException("availableDeviceTypes");
			}
			if (availableIcons == null)
			{
				throw new ArgumentNullException("availableIcons");
			}
			if (availableBitmaps == null)
			{
				throw new ArgumentNullException("availableBitmaps");
			}

			_AvailableDeviceTypes = availableDeviceTypes;
			_AvailableIcons = availableIcons;
			_AvailableBitmaps = availableBitmaps;
			_DtmRootPath = dtmRootPath;
			_DtmLogger = dtmLogger;
		}

		internal void ValidateIcons(IEnumerable<ResourceItem> iconDefinitions)
		{
			if (iconDefinitions == null)
			{
				throw new ArgumentNullException("iconDefinitions");
			}

			// Stops at the first invalid definition; an empty sequence passes.
			foreach (var iconDefinition in iconDefinitions)
			{
				ValidateItem(iconDefinition, ValidationType.Icon);
			}
		}

		internal void ValidateBitmaps(IEnumerable<ResourceItem> bitmapsDefinitions)
		{
			if (bitmapsDefinitions == null)
			{
				throw new ArgumentNullException("bitmapsDefinitions");
			}

			foreach (var bitmap in bitmapsDefinitions)
			{
				ValidateItem(bitmap, ValidationType.Bitmap);
			}
		}

		private void ValidateItem(ResourceItem item, ValidationType validationType)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// Every referenced Guid must be a key of the available device types; an item with no
			// references passes this check.
			if (item.DeviceTypeReferences.Any(reference => !_AvailableDeviceTypes.ContainsKey(reference)))
			{
				throw ResourceValidationException.New("The {0} definition with name \"{1}\" has reference to invalid device type. It is expected that all icons belong to some device type.", validationType, item.Name);
			}

			if (!string.IsNullOrEmpty(item.ResourceReference) && !string.IsNullOrEmpty(item.FileLocation))
			{
				throw ResourceValidationException.New("The {0} definition with name \"{1}\" has reference to embedded resource and to external file. It is expected only one referenced resource.", validationType, item.Name);
			}
			// With neither source set, the item's name is the embedded key: an icon item "Valve"
			// needs an entry "Valve" in the icon dictionary.
			if (string.IsNullOrEmpty(item.ResourceReference) && string.IsNullOrEmpty(item.FileLocation) && !IsImageExists(item.Name, validationType, true))
			{
				throw ResourceValidationException.New("The {0} definition with name \"{1}\" has no embedded image. The embedded image with identifier \"{1}\" is expected in resource.", validationType, item.Name);
			}
			// The reference is looked up only in the dictionary for this validation type, so an
			// icon item that names a bitmap-only key fails.
			if (!string.IsNullOrEmpty(item.ResourceReference) && !IsImageExists(item.ResourceReference, validationType, true))
			{
				throw ResourceValidationException.New("The {0} definition with name \"{1}\" has no corresponding embedded image that is set in ResourceReference as \"{2}\". The embedded image with identifier \"{2}\" is expected in the resource file.", validationType, item.Name, item.ResourceReference);
			}
			if (!string.IsNullOrEmpty(item.FileLocation) && !IsImageExists(item.FileLocation, validationType, false))
			{
				throw ResourceValidationException.New("The {0} definition with name \"{1}\" has the reference to missing file. The file with relative path \"{2}\" is expected in DTM root folder \"{3}\".", validationType, item.Name, item.FileLocation, _DtmRootPath);
			}
		}

		/// <summary>
		/// isResourceImage chooses between an embedded dictionary lookup and a disk check; a key
		/// present with a null value counts as missing.
		/// </summary>
		private bool IsImageExists(string identifier, ValidationType validationType, bool isResourceImage)
		{
			bool result = false;
			if (isResourceImage)
			{
				switch (validationType)
				{
					case ValidationType.Icon:
						if (_AvailableIcons.ContainsKey(identifier) && _AvailableIcons[identifier] != null)
						{
							result = true;
						}
						break;
					case ValidationType.Bitmap:
						if (_AvailableBitmaps.ContainsKey(identifier) && _AvailableBitmaps[identifier] != null)
						{
							result = true;
						}
						break;
					default:
						throw new ArgumentOutOfRangeException("validationType");
				}
			}
			else
			{
				// The relative FileLocation is resolved against the DTM root; File.Exists returns
				// false, rather than throwing, for invalid or inaccessible paths.
				if (File.Exists(Path.Combine(_DtmRootPath, identifier)))
				{
					result = true;
				}
			}

			return result;
		}
	}
}
