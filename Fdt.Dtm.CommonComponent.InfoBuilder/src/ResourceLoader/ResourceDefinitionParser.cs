/*
 * Turns a flat dictionary of "Name.Field" definitions into ResourceItem objects, one per distinct
 * Name. Parse walks every entry, splits its key into name and field, finds or creates the item for
 * that name, and then hands the value to SetIdentifierValue, which checks it according to the
 * field and stores it on the item. The first malformed key or value throws
 * ResourceValidationException and ends the whole parse, so no partial list is returned. The logger
 * is used only when parsing SemanticInfo values.
 */
using System;
using System.Collections.Generic;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;


namespace Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader
{
	internal class ResourceDefinitionParser
	{
		private const char NameSeparator = '.';
		/// <summary>
		/// A key must split on '.' into exactly two parts: "Icon1.FileLocation" passes, while
		/// "Icon1" (one part) and "a.b.FileLocation" (three parts) are rejected.
		/// </summary>
		private const int ExpectedFieldsNumber = 2;

		private readonly Dictionary<string, string> _DtmResourceDefinitions;
		private readonly DtmLogger _DtmLogger;

		/// <summary>
		/// Both arguments are required; the dictionary is kept by reference and read only when
		/// Parse runs.
		/// </summary>
		internal ResourceDefinitionParser(DtmLogger dtmLogger, Dictionary<string, string> dtmResourceDefinitions)
		{
			if (dtmLogger == null)
			{
				throw new ArgumentNullException("dtmLogger");
			}
			if (dtmResourceDefinitions == null)
			{
				throw new ArgumentNullException("dtmResourceDefinitions");
			}

			_DtmResourceDefinitions = dtmResourceDefinitions;
			_DtmLogger = dtmLogger;
		}

		internal List<ResourceItem> Parse()
		{
			var parsedData = new List<ResourceItem>();
			// Groups entries by name, so "Icon1.ResourceReference" and "Icon1.DeviceTypeReference"
			// fill the same item; names are compared with the default case-sensitive string
			// comparer.
			var resourceItems = new Dictionary<string, ResourceItem>();

			foreach (var keyValuePair in _DtmResourceDefinitions)
			{
				string resourceItemName;
				KnownIdentifiers knownIdentifier;
				ParseDefinitionKey(keyValuePair.Key, out resourceItemName, out knownIdentifier);

				ResourceItem resourceItem;
				if (resourceItems.ContainsKey(resourceItemName))
				{
					resourceItem = resourceItems[resourceItemName];
				}
				else
				{
					resourceItem = new ResourceItem(resourceItemName);
					resourceItems.Add(resourceItemName, resourceItem);
				}

				// The source dictionary's keys are unique, so each Name.Field pair is applied at
				// most once to an item.
				SetIdentifierValue(resourceItem, keyValuePair.Key, knownIdentifier, keyValuePair.Value);
			}

			// Item order follows the dictionary's enumeration; an empty definitions dictionary
			// gives an empty list.
			parsedData.AddRange(resourceItems.Values);
			
			return parsedData;
		}

		private static void ParseDefinitionKey(string resourceDefinitionKey, out string name, out KnownIdentifiers identifier)
		{
			identifier = KnownIdentifiers.DeviceTypeReference;
			name = string.Empty;

			var split = resourceDefinitionKey.Split(NameSeparator);

			if (split.Length != ExpectedFieldsNumber)
			{
				throw ResourceValidationException.New("Invalid format of resource definition key: \"{0}\". Expected: \"Name.DeviceTypeReference\", \"Name.ResourceReference\", \"Name.FileLocation\" or \"Name.SemanticInfo\".", resourceDefinitionKey);
			}
			try
			{
				// Enum.Parse is case-sensitive here, so "Icon1.filelocation" fails, and the
				// failure is rethrown with the whole key in the message.
				identifier = (KnownIdentifiers)Enum.Parse(typeof(KnownIdentifiers), split[1]);
			}
			catch (Exception ex)
			{
				throw ResourceValidationException.New(ex, "Invalid format of resource definition key: \"{0}\". Expected: \"Name.DeviceTypeReference\", \"Name.ResourceReference\", \"Name.FileLocation\" or \"Name.SemanticInfo\".", resourceDefinitionKey);
			}
			// The name part may be empty: ".FileLocation" splits into "" and "FileLocation".
			name = split[0];
		}

		private void SetIdentifierValue(ResourceItem item, string key, KnownIdentifiers identifier, string value)
		{
			switch (identifier)
			{
				case KnownIdentifiers.DeviceTypeReference:
					try
					{
						// Whatever AddDeviceTypeReferences throws is reported as a Guid format
						// error for this key and value.
						item.AddDeviceTypeReferences(value);
					}
					catch(Exception ex)
					{
						throw ResourceValidationException.New(ex, "The \"DeviceTypeReference\" must have Guid value type. Key: \"{0}\". Value: \"{1}\"", key, value);
					}
					break;
				case KnownIdentifiers.FileLocation:
					try
					{
						// A path that ends in a separator, such as "icons\", has no file name;
						// this exception is caught just below and rethrown with the general
						// message.
						if (string.IsNullOrEmpty(System.IO.Path.GetFileName(value)))
						{
							throw ResourceValidationException.New("The \"FileLocation\" contains path with empty file name. Key: \"{0}\". Value: \"{1}\"", key, value);
						}
						// The result is discarded; the call is made so that a path it rejects
						// throws and is reported by the catch below.
						System.IO.Path.GetDirectoryName(value);
					}
					catch (Exception ex)
					{
						throw ResourceValidationException.New(ex, "The \"FileLocation\" contains invalid characters or file name is missing. Key: \"{0}\". Value: \"{1}\"", key, value);
					}
					// Rooted paths such as "C:\a.ico" or "\a.ico" are rejected because the
					// validator later combines this value with the DTM root folder.
					if (System.IO.Path.IsPathRooted(value))
					{
						throw ResourceValidationException.New("The \"FileLocation\" contains absolute path, only relative path is accepted. Key: \"{0}\". Value: \"{1}\"", key, value);
					}

					item.FileLocation = value;
					break;
				case KnownIdentifiers.ResourceReference:
					// Only null or empty is rejected here; whether the embedded image exists is
					// checked later by ResourceStructureValidator.
					if (string.IsNullOrEmpty(value))
					{
						throw ResourceValidationException.New("The \"ResourceReference\" contains invalid definition. Key: \"{0}\". Value: \"{1}\"", key, value);
					}
					item.ResourceReference = value;
					break;
				case KnownIdentifiers.SemanticInfo:
					try
					{
						// Any failure, including the logger call inside FromString, drops the
						// original exception and reports a general SemanticInfo error.
						var semanticInfo = ResourceItemSemantic.FromString(_DtmLogger, key, value);
						item.Semantic = semanticInfo;
					}
					catch
					{
						throw ResourceValidationException.New("The \"SemanticInfo\" contains invalid definition. Key: \"{0}\". Value: \"{1}\"", key, value);
					}
					break;
				default:
					// Reached only for a KnownIdentifiers value that has no case above.
					throw new ArgumentOutOfRangeException("identifier");
			}
		}
	}
}
