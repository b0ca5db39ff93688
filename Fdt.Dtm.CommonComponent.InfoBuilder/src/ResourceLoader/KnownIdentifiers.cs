/*
 * Field names allowed after the dot in resource definition keys.
 */
namespace Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader
{
	internal enum KnownIdentifiers
	{
		DeviceTypeReference,
		ResourceReference,
		FileLocation,
		SemanticInfo
	}
}
