/*
 * Predefined semantic values for a resource item: device type image and device photo.
 */
namespace Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader
{
	internal enum PredefinedResourceItemSemantic
	{
		DeviceTypeImage,
		DevicePhoto
	}
}
